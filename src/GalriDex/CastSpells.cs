using System.Collections;
using UnityEngine;

namespace GalriDex
{
    public enum CastHand
    {
        Left,
        Right
    }

    /// <summary>
    /// Spawns what the caster's animator states ask for: the cast effect on a hand, a fireball or
    /// healing projectile at a hand and a nova at the caster, each after its delay.
    /// </summary>
    public class CastSpells : MonoBehaviour
    {
        public Transform leftHand;
        public Transform rightHand;
        public GameObject castEffect;
        public GameObject fireball;
        public GameObject healing;
        public GameObject nova;

        public void SpawnEffect(CastHand castHand)
        {
            Instantiate(castEffect, Hand(castHand));
        }

        public void ThrowFireball(CastHand castHand, float delay)
        {
            StartCoroutine(NachVerzoegerung(fireball, Hand(castHand), delay));
        }

        public void ThrowHealing(CastHand castHand, float delay)
        {
            StartCoroutine(NachVerzoegerung(healing, Hand(castHand), delay));
        }

        public void ThrowNova(float delay)
        {
            StartCoroutine(NachVerzoegerung(nova, transform, delay));
        }

        Transform Hand(CastHand castHand)
        {
            return castHand == CastHand.Left ? leftHand : rightHand;
        }

        IEnumerator NachVerzoegerung(GameObject effekt, Transform ort, float delay)
        {
            yield return new WaitForSeconds(delay);
            Instantiate(effekt, ort.position, ort.rotation);
        }
    }
}
