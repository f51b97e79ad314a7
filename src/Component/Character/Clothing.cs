/*
 * Clothing part whose constructor currently ignores the transform it receives.
 */
using UnityEngine;

namespace Game.Component.Character
{
    public class Clothing
    {
        public Clothing(Transform trans)
        {
            
        }
    }
}
