/*
 * On entering an animator state, finds and caches the animator object's CastSpells component, then
 * asks it to spawn the effect for the chosen hand.
 */
using UnityEngine;

namespace GalriDex
{
    public class AddCastEffect : StateMachineBehaviour
    {
        CastSpells cS;
        public CastHand castHand;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(cS == null) {
                cS = animator.GetComponent<CastSpells>();
            }

            if(cS != null) {
                cS.SpawnEffect(castHand);
            }
        }
    }
}
