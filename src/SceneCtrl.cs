using UnityEngine;

/// <summary>The base of every screen; SceneManager shows and hides them.</summary>
public class SceneCtrl : MonoBehaviour
{
}
