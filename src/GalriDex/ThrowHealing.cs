/*
 * On entering an animator state, has the animator object's CastSpells component throw a healing
 * spell from castHand, passing spawnDelay along.
 */
using UnityEngine;

namespace GalriDex
{
    public class ThrowHealing : StateMachineBehaviour
    {
        CastSpells cS;
        public CastHand castHand;
        public float spawnDelay;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The lookup runs only until a component is found, then the cached one is reused.
            if(cS == null) {
                cS = animator.GetComponent<CastSpells>();
            }

            if(cS != null) {
                cS.ThrowHealing(castHand, spawnDelay);
            }
        }
    }
}
