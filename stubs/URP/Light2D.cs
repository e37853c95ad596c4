// Stand-in for URP's Light2D (UnityEngine.Rendering.Universal): it holds a colour and an intensity;
// there is no renderer to light.
namespace UnityEngine.Rendering.Universal
{
    public sealed class Light2D : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
}
