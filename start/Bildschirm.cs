using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen as text: scene, window mode and every shown text, input field, button and image,
/// indented by hierarchy; in the 3D levels also figures, cameras, animation values, texture
/// offsets and spawned effects.
/// </summary>
static class Bildschirm
{
    static string zuletzt = "";
    static float zuletztGezeigt = -10f;
    static bool ausstehend;

    /// <summary>Prints after a command, and when the screen changed (at most twice a second); not
    /// in the frame that loaded a scene, whose scripts have not started yet.</summary>
    public static void Zeigen(bool erzwungen)
    {
        ausstehend |= erzwungen;
        if (Laufzeit.Beendet || Laufzeit.LadeFrame == Time.frameCount) return;
        erzwungen = ausstehend;
        ausstehend = false;
        var text = new StringBuilder();
        foreach (GameObject wurzel in Laufzeit.Wurzeln()) text.Append(Text(wurzel));
        string bild = text.ToString();
        if (!erzwungen && (bild == zuletzt || Time.time - zuletztGezeigt < 0.5f)) return;
        zuletzt = bild;
        zuletztGezeigt = Time.time;
        Console.Write("=== Bildschirm: " + Laufzeit.AktiveSzene + " | Fenster: " + Screen.fullScreenMode + " ===\n" + bild + "===\n");
    }

    public static string Text(GameObject objekt)
    {
        var zeilen = new List<string>();
        Zeilen(objekt, 0, zeilen);
        return string.Concat(zeilen.Select(z => z + "\n"));
    }

    // Adds the object's lines; false when neither it nor anything below it shows something.
    static bool Zeilen(GameObject o, int tiefe, List<string> zeilen)
    {
        if (!o.activeInHierarchy) return false;
        string eigenes = Anzeige(o, out GameObject beschriftung);
        int position = zeilen.Count;
        bool darunter = false;
        foreach (Transform kind in o.transform)
            if (kind.gameObject != beschriftung) darunter |= Zeilen(kind.gameObject, tiefe + 1, zeilen);
        if (eigenes == null && !darunter) return false;
        zeilen.Insert(position, new string(' ', 2 * tiefe) + o.name + (eigenes ?? ""));
        return true;
    }

    static string Anzeige(GameObject o, out GameObject beschriftung)
    {
        beschriftung = null;
        var teile = new List<string>();
        if (o.GetComponent<Button>() is Button knopf && knopf.enabled)
        {
            TMP_Text schrift = o.transform.Cast<Transform>().Select(k => k.GetComponent<TMP_Text>()).FirstOrDefault(t => t != null);
            beschriftung = schrift?.gameObject;
            teile.Add("[" + (schrift != null && schrift.gameObject.activeSelf ? schrift.text : "") + "]" + (knopf.interactable ? "" : " gesperrt"));
        }
        if (o.GetComponent<TMP_Text>() is TMP_Text text && text.enabled)
            teile.Add("\"" + text.text + "\"" + Farbe(text.color));
        if (o.GetComponent<TMP_InputField>() is TMP_InputField feld && feld.enabled)
            teile.Add("Eingabe[" + feld.text + "]");
        if (o.GetComponent<Image>() is Image bild && bild.enabled)
            teile.Add("<" + (bild.sprite != null ? bild.sprite.name : "") + ">");
        if (o.GetComponent<CharacterController>() != null || o.GetComponent<Renderer>() != null)
            teile.Add("bei " + o.transform.position + " Drehung " + o.transform.eulerAngles);
        if (o.GetComponent<Camera>() is Camera kamera)
            teile.Add((kamera.enabled ? "Kamera an" : "Kamera aus") + " Drehung " + o.transform.eulerAngles);
        if (o.GetComponent<Renderer>() is Renderer renderer && renderer.material != null)
            teile.Add("Material " + renderer.material.name + string.Concat(renderer.material.versaetze.Select(v => " " + v.Key + "-Versatz " + v.Value)));
        if (o.GetComponent<Animator>() is Animator animator && animator.parameter.Count > 0)
            teile.Add("Animation {" + string.Join(", ", animator.parameter.Select(p => p.Key + "=" + (p.Value is float f ? f.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) : p.Value))) + "}");
        return teile.Count == 0 ? null : " " + string.Join(" ", teile);
    }

    static string Farbe(Color farbe) =>
        farbe == Color.white ? "" : farbe == Color.green ? " (grün)" : farbe == Color.red ? " (rot)" : " (farbig)";
}
