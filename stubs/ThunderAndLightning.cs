// Stand-in for the lightning effect asset (DigitalRuby.ThunderAndLightning): the sphere-shaped bolt
// script, holding its radius (nothing is drawn).
namespace DigitalRuby.ThunderAndLightning
{
    public class LightningBoltShapeSphereScript : UnityEngine.MonoBehaviour
    {
        public float Radius;
    }
}
