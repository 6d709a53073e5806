/*
 * Scales particle emission with ball speed. At Start, each particle's configured rate is stored as
 * its maximum. Update multiplies that maximum by the ball speed, mapped linearly from
 * minEmitSpeed–maxEmitSpeed onto 0–1, and sets emission to zero while the ball sleeps.
 */
using UnityEngine;

public class StoneEffectEmitter : ObserverComponent 
{
	public BallState_valdero ball;

	[System.Serializable]
	public class StoneParticle
	{
		public ParticleSystem particle;
		[System.NonSerialized]
		public float maxEmitRate;

		public void Initiate()
		{
			// Captures the inspector rate before Update starts overwriting emissionRate.
			maxEmitRate = particle.emissionRate;
		}
	}

	public StoneParticle[] particles;

	public float maxEmitSpeed = 10;
	public float minEmitSpeed = 1;

	/// <summary>
	/// Set to false on the first Update and never back to true, so the zeroing branch is skipped
	/// only on that first frame.
	/// </summary>
	private bool sleep = true;

	protected override void Start()
	{
		// Requires max to exceed min, which keeps the divisor in Update positive.
		if (maxEmitSpeed <= minEmitSpeed + float.Epsilon)
		{
			throw new UnityException("Invalid speed. max: " + maxEmitSpeed + ", min: " + minEmitSpeed);
		}

		base.Start ();

		if (particles != null)
		{
			for(int i = 0; i < particles.Length; ++i)
			{
				particles[i].Initiate();
			}
		}
	}

	protected override void RegistToObserver()
	{
		BallMng_valdero.Instance.RegistObserver(this, OnChangedZone, BallMng_valdero.Event.ChangedZone);
	}
	
	protected override void DeregistFromObserver()
	{
		if (BallMng_valdero.Instance != null) {
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.ChangedZone);
		}
	}

	void OnChangedZone(object result)
	{
	}

	private void Update()
	{
		if (particles != null)
		{
			if (ball.IsSleeping() && !sleep)
			{
				for(int i = 0; i < particles.Length; ++i)
				{
					particles[i].particle.emissionRate = 0;
				}
				return;
			}

			sleep = false;

			// With min 1 and max 10, a speed of 5.5 gives 0.5 and half the maximum rate; speeds
			// below 1 give 0 and speeds above 10 give 1.
			float ratio = Mathf.Min(1, Mathf.Max(0, (ball.speed - minEmitSpeed) / (maxEmitSpeed - minEmitSpeed)));

			for(int i = 0; i < particles.Length; ++i)
			{
				particles[i].particle.emissionRate = particles[i].maxEmitRate * ratio;
			}
		}
	}
}
