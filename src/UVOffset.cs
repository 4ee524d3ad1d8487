using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class UVOffset : MonoBehaviour
{
    MeshRenderer renderer;
    public float scrollSpeed = 0.5f;
    public bool scrollY = true;

    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // The offset grows with elapsed time. For example, speed 0.5 at 4 seconds gives 2.0.
        float offset = Time.time * scrollSpeed;
        if(scrollY == true)
            renderer.material.SetTextureOffset("_MainTex", new Vector2(0, offset));
        else
            renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
    }
}
