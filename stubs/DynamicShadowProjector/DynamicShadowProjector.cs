// Stand-in for Dynamic Shadow Projector (shadow renderer): the shadow texture renderer and its draw target, holding what they are given.
using UnityEngine;

namespace DynamicShadowProjector
{
    public class ShadowTextureRenderer : MonoBehaviour
    {
        public Camera[] camerasForViewClipTest;
    }

    public class DrawTargetObject : MonoBehaviour
    {
        public Transform target;
    }
}
