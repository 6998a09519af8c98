namespace Views
{
    /// <summary>
    /// Marks the views that show an instruction.
    /// </summary>
    public interface IInstructionView
    {
    }
}
