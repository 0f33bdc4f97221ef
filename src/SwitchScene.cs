/*
 * Declares an empty MonoBehaviour that imports scene management but has no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SwitchScene : MonoBehaviour
{
}
