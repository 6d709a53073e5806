// Stand-in for Unity's 2D physics, plain: a Rigidbody2D with linear drag and no gravity, a circle
// against axis-aligned boxes in world space each fixed step. A solid box reflects the body and sends
// OnCollisionEnter2D once per contact; a trigger sends OnTriggerEnter2D.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public class Rigidbody2D : Component
	{
		const float SleepSpeed = 0.01f;
		const float SleepTime = 0.2f;

		public float mass = 1f;
		public float drag;
		public Vector2 velocity;

		float slowTime = SleepTime;
		internal readonly HashSet<Collider2D> touching = new HashSet<Collider2D>();

		public void AddForce(Vector2 force)
		{
			velocity = velocity + force * (Time.fixedDeltaTime / mass);
			slowTime = 0;
		}

		public bool IsSleeping() { return slowTime >= SleepTime; }

		internal void Step(float dt, List<BoxCollider2D> boxes)
		{
			if (IsSleeping()) return;
			transform.position = transform.position + (Vector3)(velocity * dt);
			velocity = velocity * (1f - drag * dt);
			slowTime = velocity.magnitude < SleepSpeed ? slowTime + dt : 0;
			if (IsSleeping()) velocity = Vector2.zero;

			CircleCollider2D circle = GetComponent<CircleCollider2D>();
			if (circle == null || !circle.enabled) return;
			Vector2 c = transform.position;
			float r = circle.radius * Mathf.Abs(transform.lossyScale.x);
			foreach (BoxCollider2D box in boxes)
			{
				if (box.gameObject == gameObject) continue;
				Vector2 b = box.transform.position;
				Vector3 s = box.transform.lossyScale;
				float hx = box.size.x * Mathf.Abs(s.x) / 2, hy = box.size.y * Mathf.Abs(s.y) / 2;
				float dx = c.x - b.x, dy = c.y - b.y;
				float px = hx + r - Mathf.Abs(dx), py = hy + r - Mathf.Abs(dy);
				if (px <= 0 || py <= 0) { touching.Remove(box); continue; }
				// Only the box's isTrigger is read, so a circle marked as a trigger still bounces
				// off solid boxes, which it would not do in Unity.
				if (!box.isTrigger)
				{
					// Pushed out and reflected along the axis of least overlap.
					if (px < py)
					{
						c.x += dx < 0 ? -px : px;
						if (velocity.x * dx < 0) velocity.x = -velocity.x;
					}
					else
					{
						c.y += dy < 0 ? -py : py;
						if (velocity.y * dy < 0) velocity.y = -velocity.y;
					}
					transform.position = new Vector3(c.x, c.y, transform.position.z);
				}
				if (!touching.Add(box)) continue;
				Vector2 point = new Vector2(Mathf.Max(b.x - hx, Mathf.Min(b.x + hx, c.x)), Mathf.Max(b.y - hy, Mathf.Min(b.y + hy, c.y)));
				if (box.isTrigger)
				{
					Physics2D.Send(box.gameObject, "OnTriggerEnter2D", circle);
					Physics2D.Send(gameObject, "OnTriggerEnter2D", box);
				}
				else
				{
					ContactPoint2D[] contact = { new ContactPoint2D { point = point } };
					Physics2D.Send(gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = box.gameObject, contacts = contact });
					Physics2D.Send(box.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = gameObject, contacts = contact });
				}
			}
		}
	}

	public static class Physics2D
	{
		internal static void Step()
		{
			List<BoxCollider2D> boxes = new List<BoxCollider2D>();
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (c is BoxCollider2D box && box.enabled) boxes.Add(box);
					else if (c is Rigidbody2D body) bodies.Add(body);
				}
			}
			foreach (Rigidbody2D body in bodies) body.Step(Time.fixedDeltaTime, boxes);
		}

		internal static void Send(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
			{
				// Disabled behaviours are skipped here, unlike Unity, which also sends collision
				// and trigger messages to disabled MonoBehaviours.
				if (!(c is MonoBehaviour b) || b.destroyed || !b.enabled || !go.activeInHierarchy) continue;
				System.Reflection.MethodInfo m = Engine.FindMethod(b.GetType(), message, 1);
				if (m != null) Engine.Call(b, m, new[] { arg });
			}
		}
	}
}
