// Stand-in engine (not the real engine): particle systems keep their play state and live particles, advanced once a frame; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// Particles move in the system's local space along its forward axis and die after their lifetime.
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float lifetime;
		}
		public struct CollisionEvent { }

		// Settings an editor would give the system.
		public bool loop = true;
		public bool playOnAwake = true;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float duration = 5f;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public Color startColor = Color.white;

		List<Particle> mParticles = new List<Particle>();
		bool mPlaying, mEmitting, mControlled;
		float mTime, mEmitDebt;

		public bool isPlaying { get { return mPlaying; } }
		public bool isStopped { get { return !mPlaying; } }
		public int particleCount { get { return mParticles.Count; } }
		// This frame's collision events: a count for each object the particles hit.
		Dictionary<GameObject, int> mCollisions = new Dictionary<GameObject, int>();
		public int safeCollisionEventSize { get { return mCollisions.Count == 0 ? 0 : mCollisions.Values.Max(); } }
		public int GetCollisionEvents(GameObject go, CollisionEvent[] collisionEvents)
		{
			int count;
			mCollisions.TryGetValue(go, out count);
			return Math.Min(count, collisionEvents.Length);
		}

		IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.mControlled = true;
				if (ps.mPlaying && ps.mEmitting) continue;
				ps.mPlaying = ps.mEmitting = true;
				ps.mTime = 0f; ps.mEmitDebt = 0f;
			}
		}
		// Emission ends; particles already out live on (IsAlive) until they die.
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.mControlled = true;
				ps.mPlaying = ps.mEmitting = false;
			}
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren)) ps.mParticles.Clear();
		}
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return Family(withChildren).Any(ps => ps.mEmitting || ps.mParticles.Count > 0); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				mParticles.Add(new Particle { position = Vector3.zero, velocity = Vector3.forward * startSpeed, lifetime = startLifetime });
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, mParticles.Count);
			mParticles.CopyTo(0, particles, 0, n);
			return n;
		}

		// Woken or reactivated: a play-on-awake system starts at once, before the scripts' next Update, unless a script
		// told it what to do meanwhile.
		internal override void OnWake()
		{
			if (playOnAwake && !mEmitting && !mControlled) Play(false);
		}

		internal override void EngineUpdate(float dt)
		{
			mControlled = false;

			for (int i = mParticles.Count - 1; i >= 0; i--)
			{
				Particle p = mParticles[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				if (p.lifetime <= 0f) mParticles.RemoveAt(i); else mParticles[i] = p;
			}
			Collide();
			if (mEmitting)
			{
				if (enableEmission)
				{
					mEmitDebt += emissionRate * dt;
					int n = (int)mEmitDebt;
					mEmitDebt -= n;
					Emit(n);
				}
				mTime += dt;
				if (mTime >= duration)
				{
					if (loop) mTime = duration > 0f ? mTime % duration : 0f;
					else mEmitting = false;
				}
			}
			if (!mEmitting && mParticles.Count == 0) mPlaying = false;
		}

		// Collisions are on where a script of the system takes them (OnParticleCollision): a particle that reaches a solid
		// collider ends there, and the scripts hear once a frame of each object hit.
		void Collide()
		{
			mCollisions.Clear();
			if (!gameObject.mComponents.OfType<MonoBehaviour>().Any(mb => Messages.Find(mb.GetType(), "OnParticleCollision") != null)) return;
			for (int i = mParticles.Count - 1; i >= 0; i--)
			{
				Collider hit = Physics.OverlapSphere(transform.TransformPoint(mParticles[i].position), 0.01f, ~0).FirstOrDefault(c => !c.isTrigger);
				if (hit == null) continue;
				int count;
				mCollisions.TryGetValue(hit.gameObject, out count);
				mCollisions[hit.gameObject] = count + 1;
				mParticles.RemoveAt(i);
			}
			foreach (GameObject hit in mCollisions.Keys.ToList()) Messages.Send(gameObject, "OnParticleCollision", hit);
		}

		internal override void OnCloned(Func<object, object> remap)
		{
			mParticles = new List<Particle>(mParticles);
			mCollisions = new Dictionary<GameObject, int>();
			mControlled = false;
		}
	}

	// The older emitter: bursts and a steady flow while emit is on; particles live for their energy in seconds.
	public class ParticleEmitter : Component
	{
		bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		public bool emit = true;
		public float minEmission = 50f, maxEmission = 50f;
		public float minEnergy = 3f, maxEnergy = 3f;

		List<float> mEnergies = new List<float>();
		float mEmitDebt;

		// A burst of the mean of minEmission and maxEmission (runs repeat exactly).
		public void Emit() { Emit((int)System.Math.Round((minEmission + maxEmission) * 0.5f)); }
		public void Emit(int count) { for (int i = 0; i < count; i++) mEnergies.Add((minEnergy + maxEnergy) * 0.5f); }
		public void ClearParticles() { mEnergies.Clear(); mEmitDebt = 0f; }

		internal override void EngineUpdate(float dt)
		{
			if (!mEnabled) return;
			for (int i = mEnergies.Count - 1; i >= 0; i--)
				if ((mEnergies[i] -= dt) <= 0f) mEnergies.RemoveAt(i);
			if (!emit) return;
			mEmitDebt += (minEmission + maxEmission) * 0.5f * dt;
			int n = (int)mEmitDebt;
			mEmitDebt -= n;
			Emit(n);
		}

		internal override void OnCloned(Func<object, object> remap) { mEnergies = new List<float>(mEnergies); }
	}
}
