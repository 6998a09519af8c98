using System;

//ColliderType used for instruction to know the type of collider they should create
[Serializable]
public enum ColliderType
{
    /// <summary>
    /// Tells an instruction which kind of collider to create for snapping; None means no collider
    /// is made.
    /// </summary>
    InstructionStatic,
    LoopInsideStatic,
    LoopRightStatic,
    None,
    // The connector under a block that a dragged block's top snaps beneath.
    SprocketTopStatic,
}
