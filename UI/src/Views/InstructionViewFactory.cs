using Managers;
using Model;
using System;
using UnityEngine;

namespace Views
{
    public class InstructionViewFactory : Manager
    {
        public override void Initialize()
        {
            // Do nothing
        }

        public GameObject CreateView(InstructionType instructionType)
        {
            Type[] targetTypes = new Type[] { typeof(RectTransform), typeof(InstructionView) };
            GameObject container = new GameObject(instructionType + " IV", targetTypes);
            // A pivot of (0,1) sets the top-left corner as the origin, which the block layout
            // offsets are measured from.
            container.GetComponent<RectTransform>().pivot = Vector2.up; // This makes the pivot point of the instructions, the top left corner
            return container;
        }
    }
}
