/*
 * Makes one object at a time see-through while it overlaps this trigger. An object on layer 8 gets
 * the occlusion-transparent shader tinted with _color, and the diffuse shader is put back when it
 * leaves or another layer-8 object takes its place.
 */
using UnityEngine;


public class RapHelper : MonoBehaviour
{
    public Color _color;

    public Vector3 offset;
    private GameObject transparentObj;
    private Shader lastShader;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 8) return;
        // A new object replaces the tracked one, which gets the diffuse shader back first, so only
        // one object is transparent at a time.
        if (transparentObj != null && transparentObj != other.gameObject)
        {
            transparentObj.GetComponent<Renderer>().material.shader = Shader.Find("Legacy Shaders/Diffuse");
            lastShader = null;
            transparentObj = null;
        }
        if (transparentObj == null)
        {
            transparentObj = other.gameObject;
            transparentObj.GetComponent<Renderer>().material.shader = Shader.Find("ApcShader/OcclusionTransparent");
            transparentObj.GetComponent<Renderer>().material.SetColor("_Color", _color);
        }
    }

    /// <summary>
    /// Restores the tracked object when it is the one that leaves.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != 8) return;

        if (transparentObj == other.gameObject)
        {
            transparentObj.GetComponent<Renderer>().material.shader = Shader.Find("Legacy Shaders/Diffuse");
            lastShader = null;
            transparentObj = null;
        }

    }
}
