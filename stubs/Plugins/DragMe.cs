// Stand-in for DragMe, the drag script of Unity's UI samples; src only looks the component up.
using UnityEngine;

public class DragMe : MonoBehaviour
{
}
