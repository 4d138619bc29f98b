using UnityEngine;


public class RapHelper : MonoBehaviour
{
    public Color _color;

    public Vector3 offset;
    private GameObject alpgo;
    private Shader lasetShader;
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
        // Only objects on layer 8 are made see-through. At most one object is transparent at a
        // time, and the previous one gets the diffuse shader back.
        if (other.gameObject.layer != 8) return;
        if (alpgo != null && alpgo != other.gameObject)
        {
            alpgo.GetComponent<Renderer>().material.shader = Shader.Find("Legacy Shaders/Diffuse");
            lasetShader = null;
            alpgo = null;
        }
        if (alpgo == null)
        {
            alpgo = other.gameObject;
            alpgo.GetComponent<Renderer>().material.shader = Shader.Find("ApcShader/OcclusionTransparent");
            alpgo.GetComponent<Renderer>().material.SetColor("_Color", _color);
        }
    }

    /// <summary>
    /// Restores the tracked object when it is the one that leaves.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != 8) return;

        if (alpgo == other.gameObject)
        {
            alpgo.GetComponent<Renderer>().material.shader = Shader.Find("Legacy Shaders/Diffuse");
            lasetShader = null;
            alpgo = null;
        }

    }
}
