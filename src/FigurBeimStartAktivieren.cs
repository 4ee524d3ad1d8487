using UnityEngine;

/// <summary>
/// Activates the assigned object once when this component starts; the field must be assigned or
/// Start throws.
/// </summary>
public class FigurBeimStartAktivieren : MonoBehaviour
{
    public GameObject zuAktivierendesObjekt;
    // Start is called before the first frame update
    void Start()
    {
        zuAktivierendesObjekt.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
