// Stand-in for the Standard Assets' Twirl image effect (UnityStandardAssets.ImageEffects): holds its angle, draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Twirl : MonoBehaviour
    {
        public float angle = 50;
    }
}
