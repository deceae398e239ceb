// Stand-in for Unity Standard Assets' image effects (UnityStandardAssets.ImageEffects.Blur,
// DepthOfField): nothing is rendered; they keep what the game sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
        public int iterations;
    }

    public class DepthOfField : MonoBehaviour
    {
    }
}
