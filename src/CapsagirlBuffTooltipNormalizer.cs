/*
 * Declares a MonoBehaviour whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class CapsagirlBuffTooltipNormalizer : MonoBehaviour {
    void Start() {
    }

    void Update() {

    }
}
