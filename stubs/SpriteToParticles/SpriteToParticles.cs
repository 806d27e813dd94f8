// Stand-in for the Sprite To Particles asset (SpriteToParticlesAsset), not rebuilt: no particles are
// made. SpriteToParticles is a component whose enabled state is all the game sets; EffectorExplode
// logs each explosion it is asked for.
using UnityEngine;

namespace SpriteToParticlesAsset
{
    public class SpriteToParticles : MonoBehaviour { }

    public class EffectorExplode : MonoBehaviour
    {
        public void ExplodeAt(Vector3 sourcePos, float radius, float angle, float startRot, float strenght)
        {
            Debug.Log("[SpriteToParticles] ExplodeAt " + sourcePos + " radius=" + radius + " angle=" + angle + " startRot=" + startRot + " strength=" + strenght);
        }
    }
}
