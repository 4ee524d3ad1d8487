/*
 * On Awake, builds one UI image child per sprite in icons, named icon0, icon1 and so on.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconPreview : MonoBehaviour
{
    public Sprite[] icons;
    GameObject icon = null;

    void Awake()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            // The icon field is overwritten each pass, so afterwards it holds only the last child
            // built.
            icon = new GameObject("icon" + i);
            icon.transform.SetParent(transform);
            icon.AddComponent<RectTransform>();
            icon.AddComponent<Image>();
            icon.GetComponent<Image>().sprite = icons[i];
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
