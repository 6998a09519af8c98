/*
 * Hands an IEnumerator to an implementer that starts it as a coroutine.
 */
using System.Collections;

namespace LEGO.Tracking.Scripts.LEGOEducation.Interfaces {
    public interface IDriver {
        void StartCoroutine(IEnumerator enumerator);
    }
}
