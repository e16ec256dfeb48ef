// Stand-in for the alpha-mask asset's component (ToJ.Mask): holds whether masking is on.
namespace ToJ
{
    public class Mask : UnityEngine.MonoBehaviour
    {
        public bool isMaskingEnabled = true;
    }
}
