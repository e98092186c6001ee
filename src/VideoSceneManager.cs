/*
 * A MonoBehaviour whose Start and Update are empty, so it adds no per-frame behavior.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VideoSceneManager : MonoBehaviour
{
    void Start()
    {
    }
    void Update()
    {

    }
}
