// Stand-in for Kirnu Interactive's "Marvelous Techniques" image effects (Kirnu.MarvelousBloom,
// Kirnu.ScreenTextureBlend): nothing is rendered; the game only turns them on and off.
using UnityEngine;

namespace Kirnu
{
    public class MarvelousBloom : MonoBehaviour
    {
    }

    public class ScreenTextureBlend : MonoBehaviour
    {
    }
}
