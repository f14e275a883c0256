/*
 * Stand-in for the Unity engine's cameras, colliders, ray casts and particle systems. A camera is a
 * perspective projection from its transform and field of view over the whole screen; ray casts test
 * the enabled sphere colliders of active scene objects. Contacts are not simulated: the host sends
 * OnTriggerEnter. Nothing is rendered.
 */
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// The enabled camera tagged MainCamera.
		public static Camera main {
			get { return EngineHost.SceneComponents().OfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
		}

		float HalfHeight { get { return (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		/// Screen pixels, with z the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x = local.x / (local.z * HalfHeight * Aspect);
			float y = local.y / (local.z * HalfHeight);
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float x = (position.x / Screen.width * 2f - 1f) * HalfHeight * Aspect * position.z;
			float y = (position.y / Screen.height * 2f - 1f) * HalfHeight * position.z;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		/// The nearest point where the ray enters the sphere, within maxDistance.
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 offset = ray.origin - (transform.position + transform.rotation * center);
			float b = Vector3.Dot(offset, ray.direction);
			float discriminant = b * b - (offset.sqrMagnitude - radius * radius);
			if (discriminant < 0f)
				return false;
			float distance = -b - Mathf.Sqrt(discriminant);
			if (distance < 0f || distance > maxDistance)
				return false;
			hitInfo.collider = this;
			hitInfo.distance = distance;
			hitInfo.point = ray.GetPoint(distance);
			return true;
		}
	}

	public static class Physics
	{
		/// The nearest hit among the enabled colliders of active objects whose layer is in the mask.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Ray ray = new Ray(origin, direction);
			foreach (Collider collider in EngineHost.SceneComponents().OfType<Collider>()) {
				RaycastHit hit;
				if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
				    && collider.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance)) {
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}
}
