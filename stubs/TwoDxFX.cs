// Stand-in for the 2D sprite effect shader asset's disintegration component (global namespace):
// holds the amount of disintegration, 0 (whole) to 1 (gone); nothing is drawn.
public class _2dxFX_DesintegrationFX : UnityEngine.MonoBehaviour
{
    public float Desintegration;
}
