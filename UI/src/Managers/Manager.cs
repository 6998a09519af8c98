/*
 * Abstract MonoBehaviour base requiring every manager to implement Initialize.
 */
using UnityEngine;

namespace Managers
{
    public abstract class Manager : MonoBehaviour
    {
        public abstract void Initialize();
    }
}
