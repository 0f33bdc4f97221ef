/*
 * Empty component that requires a TargetFollower on its GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(TargetFollower))]
public class SetLimbsAnimMagByRotation : MonoBehaviour
{
 

    


}
