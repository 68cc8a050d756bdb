/*
 * Chooses which focusable object the camera should lock onto. A throttled sphere query fills a
 * fixed collider buffer. RefreshDetectedTargets turns that buffer into a set of targets that are
 * focusable, inside the camera frustum and in line of sight. The three public selectors then rank
 * that set: TryGetBestFocusTarget by a weighted distance and angle score, PickNewFocusTarget by
 * nearness to a search point, and TrySwapFocusTarget by direction from the current target. These
 * selectors write the shared _bestFocusTarget, which hasFreshDetection and the cached path of
 * TryGetBestFocusTarget later read; selectors called more often than the search period rescore the
 * last collider buffer.
 */
using System.Collections.Generic;

using PelbeLia.Enemies;

using TeltavexUtilities;

using Unity.Profiling;

using UnityEngine;

namespace PelbeLia.Player
{
	/// <summary>
	/// T must be both a Component and an IFocusTarget; the static fields below exist separately for
	/// each closed type T.
	/// </summary>
	public class FocusTargetDetector<T> where T : Component, IFocusTarget
	{
		/// <summary>
		/// Size of the buffer handed to OverlapSphereNonAlloc; hits beyond this count in one query
		/// are not stored.
		/// </summary>
		private const int MaxPossibleEnemyCollidersInView = 2048;

		private readonly CameraSettings _settings;

		private float _timeLastRefreshedNearbyColliders;
		private float _timeLastRefreshedEnemies;

		/// <summary>
		/// Unscaled time, so throttling and freshness keep running while timeScale is zero or
		/// slowed.
		/// </summary>
		private static float now => Time.unscaledTime;
		/// <summary>
		/// Seconds between collider queries, recomputed only when the integer frequency setting
		/// changes; a frequency of 10 gives 0.1. A frequency of zero makes the float division give
		/// positive infinity, so timed refreshes never come due.
		/// </summary>
		private float searchPeriod
		{
			get
			{
				if (_lastUsedSearchFrequency != _settings.focusSearchFrequency)
				{
					_searchPeriodCached = 1.0f / _settings.focusSearchFrequency;
					_lastUsedSearchFrequency = _settings.focusSearchFrequency;
				}

				return _searchPeriodCached;
			}
		}

		private float timeNextSearchAllowed => _timeLastRefreshedNearbyColliders + searchPeriod;

		public bool canRefreshNearbyColliders => now >= timeNextSearchAllowed;

		/// <summary>
		/// True only within one search period of the last target refresh, and only while the last
		/// chosen target is set and still focusable.
		/// </summary>
		public bool hasFreshDetection =>
			now - _timeLastRefreshedEnemies < searchPeriod
			&& _bestFocusTarget != null
			&& _bestFocusTarget.canBeFocused;

		private int _numCollidersInCache;
		private float _searchPeriodCached;
		private int _lastUsedSearchFrequency;

		private readonly Collider[] _colliderCache;

		private readonly HashSet<T> _validTargets;
		private T _bestFocusTarget;

		/// <summary>
		/// Decides in RefreshDetectedTargets whether a collider that maps to no entity may still be
		/// searched for T components directly.
		/// </summary>
		private static readonly bool s_TargetsAreEntities = typeof(Entity).IsAssignableFrom(typeof(T));
		private static readonly string s_ProfilerGroup = nameof(FocusTargetDetector<T>);
		private static readonly ProfilerMarker s_PerfMarkerRefreshColliders =
			new(s_ProfilerGroup + "." + nameof(RefreshNearbyColliders));
		private static readonly ProfilerMarker s_PerfMarkerRefreshDetectedTargets =
			new(s_ProfilerGroup + "." + nameof(RefreshDetectedTargets));

		public FocusTargetDetector(CameraSettings settings)
		{
			_settings = settings;
			_searchPeriodCached = 1.0f / _settings.focusSearchFrequency;
			_lastUsedSearchFrequency = _settings.focusSearchFrequency;
			// Starting both timestamps at -1 lets the first query run at startup while
			// hasFreshDetection starts out false.
			_timeLastRefreshedNearbyColliders = -1f;
			_timeLastRefreshedEnemies = -1f;
			_bestFocusTarget = default;
			_validTargets = new HashSet<T>();
			_colliderCache = new Collider[MaxPossibleEnemyCollidersInView];
			_numCollidersInCache = 0;
		}

		/// <summary>
		/// Runs a sphere query on the focus target layers and keeps the hits for later target
		/// refreshes. Without ignoreTiming, a call made before the period has passed only logs a
		/// warning and keeps the old buffer. The radius is clamped to maxFocusDistanceInitial, so
		/// the default float.MaxValue means that setting.
		/// </summary>
		public void RefreshNearbyColliders(Vector3 position, bool ignoreTiming = false, float radius = float.MaxValue)
		{
			if (!canRefreshNearbyColliders && !ignoreTiming)
			{
				Teltavex.LogWarning(
					"Attempting to update too frequently! Check canRefreshNearbyColliders first, or set ignoreTiming to true.");
				return;
			}

			using var profilerScope = s_PerfMarkerRefreshColliders.Auto();
			// The timestamp is taken before the query, so the next query is allowed one full
			// period from now.
			_timeLastRefreshedNearbyColliders = now;
			float searchRadius = Mathf.Min(_settings.maxFocusDistanceInitial, radius);
			_numCollidersInCache = Physics.OverlapSphereNonAlloc(position, searchRadius,
				_colliderCache, (int)_settings.focusTargetLayers);
		}

		/// <summary>
		/// Uses maxFocusDistance with a strict less-than; a blocked line of sight fails before any
		/// distance is measured.
		/// </summary>
		public bool CouldBeTargeted(in Vector3 cameraPosition, in T target, in LayerMask focusMask)
		{
			if (LineOfSightValid(cameraPosition, target, focusMask))
				return Vector3.Distance(cameraPosition, target.GetFocusPos(false)) < _settings.maxFocusDistance;
			return false;
		}

		/// <summary>
		/// With useCached and a fresh detection, hands back the previous best target without any
		/// physics work. Otherwise it refreshes the collider buffer when allowed, rebuilds the
		/// valid set on every call and picks the highest ComputeFocusScore; with an empty set it
		/// returns false and a null target.
		/// </summary>
		public bool TryGetBestFocusTarget(Vector3 playerPosition, Vector3 playerForward, Plane[] cameraFrustum, Vector3 cameraPosition, LayerMask focusBlockingMask, bool useCached, out T bestTarget)
		{
			if (useCached && hasFreshDetection)
			{
				bestTarget = _bestFocusTarget;
				return true;
			}

			if (canRefreshNearbyColliders)
			{
				RefreshNearbyColliders(playerPosition, radius: float.MaxValue);
			}

			RefreshDetectedTargets(cameraFrustum, cameraPosition, focusBlockingMask);

			bool foundTarget = false;
			// Starting at float.MinValue with a >= test means the first candidate is always taken,
			// and later ties replace earlier ones in HashSet iteration order.
			float maxFocusScore = float.MinValue;
			// Cleared before scoring so an empty set leaves no stale best target for
			// hasFreshDetection to report.
			_bestFocusTarget = null;
			foreach (var focusTarget in _validTargets)
			{
				float focusScore = ComputeFocusScore(playerPosition, playerForward, focusTarget.GetCenter());

				if (focusScore >= maxFocusScore)
				{
					_bestFocusTarget = focusTarget;
					foundTarget = true;
					maxFocusScore = focusScore;
				}
			}

			bestTarget = _bestFocusTarget;
			return foundTarget;
		}

		/// <summary>
		/// Picks the valid target whose center lies nearest searchCenter, querying only within
		/// searchRadius when a new query is allowed. Returns default when nothing is valid and then
		/// leaves _bestFocusTarget as it was.
		/// </summary>
		public T PickNewFocusTarget(Plane[] cameraFrustum, Vector3 cameraPosition, Vector3 searchCenter, float searchRadius, LayerMask focusBlockingMask)
		{
			if (canRefreshNearbyColliders)
			{
				RefreshNearbyColliders(searchCenter, radius: searchRadius);
			}

			RefreshDetectedTargets(cameraFrustum, cameraPosition, focusBlockingMask);

			bool foundTarget = false;
			float minimumDistance = float.MaxValue;
			foreach (var target in _validTargets)
			{
				float distance = Vector3.Distance(target.GetCenter(), searchCenter);
				if (distance <= minimumDistance)
				{
					_bestFocusTarget = target;
					foundTarget = true;
					minimumDistance = distance;
				}
			}

			return foundTarget ? _bestFocusTarget : default;
		}

		/// <summary>
		/// Chooses another target lying on the swapDirection side of the current one and prefers
		/// the highest score. When detection is fresh, it reuses the existing valid set. If no
		/// other target lies that way, it takes the lowest-scoring other target instead; with no
		/// other target at all, it returns false and hands back currentTarget.
		/// </summary>
		public bool TrySwapFocusTarget(in T currentTarget, in Vector3 playerPosition, in Vector3 playerForward,
		                               in Vector3 swapDirection, in Plane[] cameraFrustum, in Vector3 cameraPosition,
		                               in LayerMask focusBlockingMask, out T bestTarget)
		{
			if (!hasFreshDetection)
			{
				if (canRefreshNearbyColliders)
				{
					RefreshNearbyColliders(playerPosition);
				}

				RefreshDetectedTargets(cameraFrustum, cameraPosition, focusBlockingMask);
			}

			bool foundBest = false;
			bool foundFallback = false;

			float maxFocusScore = float.MinValue;
			float minFocusScore = float.MaxValue;

			T fallbackTarget = default;
			// Direction is judged from the current target's transform position to each candidate's
			// position, not from the player.
			var currentPosition = currentTarget.transform.position;
			foreach (var swapTarget in _validTargets)
			{
				if (swapTarget == currentTarget)
					continue;

				float score = ComputeFocusScore(playerPosition, playerForward, swapTarget.GetCenter());
				if (score < minFocusScore)
				{
					foundFallback = true;
					minFocusScore = score;
					fallbackTarget = swapTarget;
				}

				var swapDirectionForTarget = swapTarget.transform.position - currentPosition;
				bool isInDirection = VectorMath.AreSameHemisphere(swapDirectionForTarget, swapDirection);
				if (isInDirection && score >= maxFocusScore)
				{
					_bestFocusTarget = swapTarget;
					foundBest = true;
					maxFocusScore = score;
				}
			}

			if (!foundBest && foundFallback)
			{
				foundBest = true;
				_bestFocusTarget = fallbackTarget;
			}
			bestTarget = foundBest ? _bestFocusTarget : currentTarget;
			return foundBest;
		}

		/// <summary>
		/// Adds a distance term and an angle term, each times its weight. The distance term falls
		/// from 1 at zero distance to 0 at maxFocusDistanceInitial, and the angle term falls from 1
		/// straight ahead to 0 directly behind. With max distance 20, distance 5, angle 90 and both
		/// weights 1, the score is 0.75 + 0.5 = 1.25.
		/// </summary>
		private float ComputeFocusScore(Vector3 playerPosition, Vector3 playerForward, Vector3 targetPosition)
		{
			float distanceScalar = 1 - (Vector3.Distance(playerPosition, targetPosition) / _settings.maxFocusDistanceInitial);
			float distanceScore = distanceScalar * _settings.focusDistanceWeight;

			float angle = Vector3.Angle(playerForward, targetPosition - playerPosition);
			float angleScalar = 1 - (angle * (1.0f / 180.0f));
			float angleScore = angleScalar * _settings.focusAngleWeight;

			return angleScore + distanceScore;
		}

		/// <summary>
		/// Rebuilds _validTargets from the collider buffer. Each collider yields its entities, or
		/// for non-entity T its own T components. A candidate is kept only if it is a T, is
		/// focusable, has its center inside the frustum, has a clear line of sight and has a view.
		/// </summary>
		private void RefreshDetectedTargets(Plane[] cameraFrustum, Vector3 cameraPosition, LayerMask focusBlockingMask)
		{
			_timeLastRefreshedEnemies = now;
			_validTargets.Clear();
			for (int i = 0; i < _numCollidersInCache; i++)
			{
				// Targets that are not entities, such as the test stubs, sit on the collider itself.
				IEnumerable<Component> candidates = Entity.TryGetEntityFromCollider(_colliderCache[i], out List<Entity> entities)
					? entities
					: s_TargetsAreEntities ? null : _colliderCache[i].GetComponents<T>();
				if (candidates == null)
					continue;

				foreach (var candidate in candidates)
				{
					if (candidate is not T focusTarget) continue;
					// Several colliders can belong to one target; skipping targets already kept
					// avoids repeating the frustum test and the linecast.
					if (_validTargets.Contains(focusTarget)) continue;
					if (!focusTarget.canBeFocused) continue;

					Vector3 focusTargetPosition = focusTarget.GetCenter();
					if (VectorMath.TestPointInFrustum(cameraFrustum, focusTargetPosition)
					    && LineOfSightValid(cameraPosition, focusTarget, focusBlockingMask))
					{
						// Targets that pass every check but lack a view are logged and left out of
						// the set.
						if (!focusTarget.hasView)
						{
							Teltavex.LogWarning(LoggerType.Camera, $"{focusTarget.name} would be valid but has no EnemyView. Is that weird??", focusTarget);
						}
						else
						{
							_validTargets.Add(focusTarget);
						}
					}
				}
			}
		}

		/// <summary>
		/// Linecasts from the camera position to the target's focus point on the blocking mask; any
		/// hit blocks unless the target ignores line of sight.
		/// </summary>
		private static bool LineOfSightValid(in Vector3 position, in T target, in LayerMask layerMask)
			=> target.ignoreLineOfSight || !Physics.Linecast(position, target.GetFocusPos(false), layerMask);
	}
}
