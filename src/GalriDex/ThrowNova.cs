/*
 * On entering an animator state, has the animator object's CastSpells component throw a nova with
 * spawnDelay; unlike the other throws, no hand is passed.
 */
using UnityEngine;

namespace GalriDex
{
    public class ThrowNova : StateMachineBehaviour
    {
        CastSpells cS;
        public float spawnDelay;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(cS == null) {
                cS = animator.GetComponent<CastSpells>();
            }

            if(cS != null) {
                cS.ThrowNova(spawnDelay);
            }
        }
    }
}
