using GalriDex;
using UnityEngine;

static partial class Szenen
{
    static void Landschaft()
    {
        LevelGrundlagen();
        GameObject figur = Objekt("Figur");
        figur.transform.localPosition = new Vector3(0, 0, 2);
        figur.AddComponent<CharacterController>();
        Animator animator = figur.AddComponent<Animator>();
        GameObject kamera = Objekt("FigurKamera", figur);
        kamera.transform.localPosition = new Vector3(0, 1.7f, 0);
        kamera.AddComponent<Camera>();
        Setzen(figur.AddComponent<FigurSteuerung>(), ("meinAnimator", animator), ("spielerFigurCamera", kamera.transform));

        Flaeche("Wasser", true, 0.5f);
        GameObject truhe = Objekt("Truhe", null, false);
        truhe.AddComponent<MeshRenderer>().material = new Material { name = "Truhe" };
        Objekt("Starter").AddComponent<FigurBeimStartAktivieren>().zuAktivierendesObjekt = truhe;
    }

    static void GeisterVilla()
    {
        // Drawn before the quit button, so that its images do not cover it.
        Objekt("IconPreview").AddComponent<IconPreview>().icons = new[] { Sprite("Feuerball"), Sprite("Heilung"), Sprite("Nova") };
        LevelGrundlagen();
        Flaeche("Nebel", false, 0.2f);
        GameObject zauberer = Objekt("Zauberer");
        zauberer.transform.localPosition = new Vector3(0, 0, 10);
        var zauber = zauberer.AddComponent<CastSpells>();
        zauber.leftHand = Objekt("LinkeHand", zauberer).transform;
        zauber.leftHand.localPosition = new Vector3(-0.5f, 1.5f, 0.5f);
        zauber.rightHand = Objekt("RechteHand", zauberer).transform;
        zauber.rightHand.localPosition = new Vector3(0.5f, 1.5f, 0.5f);
        zauber.castEffect = Effekt("CastEffekt");
        zauber.fireball = Effekt("Feuerball");
        zauber.healing = Effekt("Heilung");
        zauber.nova = Effekt("Nova");
        Zustaende(zauberer.AddComponent<Animator>());
        Zustaende(Objekt("Statue").AddComponent<Animator>());
    }

    // Both levels: spawn points and the quit button.
    static void LevelGrundlagen()
    {
        GameObject punkte = Objekt("SpawnPunkte");
        Vector3[] orte = { new(5, 0, 5), new(-5, 0, 5), new(0, 0, -5) };
        for (int i = 0; i < orte.Length; i++) Objekt("SpawnPunkt" + (i + 1), punkte).transform.localPosition = orte[i];
        GameObject canvas = Objekt("Canvas");
        Knopf("BeendenBTN", canvas, "Beenden", canvas.AddComponent<UILevel1>(), "ProgrammBeenden");
    }

    static void Flaeche(string name, bool scrollY, float geschwindigkeit)
    {
        GameObject flaeche = Objekt(name);
        flaeche.AddComponent<MeshRenderer>().material = new Material { name = name };
        var versatz = flaeche.AddComponent<UVOffset>();
        versatz.scrollY = scrollY;
        versatz.scrollSpeed = geschwindigkeit;
    }

    static GameObject Effekt(string name) => Laufzeit.Vorlage(() =>
    {
        GameObject effekt = Objekt(name);
        effekt.AddComponent<MeshRenderer>().material = new Material { name = name };
        return effekt;
    });

    // The caster's animator controller: a state for each spell.
    static void Zustaende(Animator animator)
    {
        animator.zustaende["CastEffekt"] = new() { new AddCastEffect { castHand = CastHand.Right } };
        animator.zustaende["Feuerball"] = new() { new ThrowFireball { castHand = CastHand.Right, spawnDelay = 0.5f } };
        animator.zustaende["Heilung"] = new() { new ThrowHealing { castHand = CastHand.Left, spawnDelay = 0.5f } };
        animator.zustaende["Nova"] = new() { new ThrowNova { spawnDelay = 1f } };
    }
}
