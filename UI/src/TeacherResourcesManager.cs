/// <summary>
/// The teacher resources tour: the same paged tour as the onboarding, with its own pages.
/// </summary>
public class TeacherResourcesManager : OnboardingManager
{
}
