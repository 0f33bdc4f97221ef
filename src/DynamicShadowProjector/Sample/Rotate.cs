/*
 * Spins this object about the world up axis at m_rotateSpeed degrees per second, independent of
 * frame rate.
 */
using UnityEngine;

namespace DynamicShadowProjector.Sample
{
public class Rotate : MonoBehaviour
{
	public	float	m_rotateSpeed	= 90f;

	void Update()
	{
		transform.rotation	= Quaternion.AngleAxis(m_rotateSpeed * Time.deltaTime, Vector3.up) * transform.rotation;
	}
}
}
