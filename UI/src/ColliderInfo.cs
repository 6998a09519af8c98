/*
 * Holds a 2D collider, its collider type and an instruction block view.
 */
using Model;
using UnityEngine;
using Views;

[System.Serializable]
public class ColliderInfo : MonoBehaviour
{
    public ColliderType ColliderType;
    public Collider2D Collider2D;
    public InstructionBlockView InstructionBlockView;
}
