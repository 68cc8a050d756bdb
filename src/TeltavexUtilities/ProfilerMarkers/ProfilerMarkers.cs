/*
 * Defines static ProfilerMarker fields, grouped in one class per subsystem, that other code uses
 * to time sections in the Unity Profiler. Each marker's name is built once, when its class is
 * first used, from a group name, a dot and a section name. Most group names come from nameof on
 * the owning type, and many section names come from nameof on the profiled method. Renaming that
 * type or method therefore renames the marker, and removing it breaks the build. Section names
 * written as plain strings do not follow renames.
 */
using RootMotion;
using Unity.Profiling;

namespace TeltavexUtilities.ProfilerMarkers
{
    // Try to avoid allocations for the marker names by caching the name as a string.
    public static class EntityProfilers
    {
        /// <summary>
        /// nameof yields the bare type name, so these markers read like Entity.UpdateAllEntities.
        /// </summary>
        private static readonly string s_GroupName = nameof(Entity);
        public static readonly ProfilerMarker UpdateAllEntities = new ProfilerMarker($"{s_GroupName}.UpdateAllEntities");
        public static readonly ProfilerMarker UpdateAllEntitiesLate = new ProfilerMarker($"{s_GroupName}.UpdateAllEntitiesLate");

        private static readonly string s_CharacterGroupName = nameof(Character);
        public static readonly ProfilerMarker PhysicsUpdateAllChars = new ProfilerMarker($"{s_CharacterGroupName}.PhysicsUpdateAllChars");
        
        private static readonly string s_EnemyGroupName = nameof(Enemy);
        /// <summary>
        /// Reads Enemy.PhysicsUpdate; the section part is a literal, not a nameof.
        /// </summary>
        public static readonly ProfilerMarker EnemyPhysicsUpdate = new ProfilerMarker($"{s_EnemyGroupName}.PhysicsUpdate");
    }
    public static class SpearTechProfiler
    {
        /// <summary>
        /// A literal group name, not tied to any type.
        /// </summary>
        private static readonly string s_GroupName = "SpearTech";
        /// <summary>
        /// The field name and the marker text differ: the marker reads
        /// SpearTech.UpdatePotentialSpearTargetable.
        /// </summary>
        public static readonly ProfilerMarker UpdateSpearTargetables = new ProfilerMarker($"{s_GroupName}.UpdatePotentialSpearTargetable");
    }
    public static class LegControllerProfiler
    {
        private static readonly string s_GroupName = nameof(ProceduralLegController);
        /// <summary>
        /// nameof on a member gives only its simple name, so this marker reads
        /// ProceduralLegController.FixedUpdateAllControllers.
        /// </summary>
        public static readonly ProfilerMarker FixedUpdateAllControllers = new ProfilerMarker($"{s_GroupName}.{nameof(ProceduralLegController.FixedUpdateAllControllers)}");
        public static readonly ProfilerMarker LateUpdateAllControllers = new ProfilerMarker($"{s_GroupName}.{nameof(ProceduralLegController.LateUpdateAllControllers)}");
        /// <summary>
        /// The section name comes from ProceduralLeg, but the group stays ProceduralLegController.
        /// </summary>
        public static readonly ProfilerMarker UpdateAllLegs = new ProfilerMarker($"{s_GroupName}.{nameof(ProceduralLeg.UpdateAllLegs)}");
    }
    public static class GroundDetectorProfiler
    {
        private static readonly string s_GroupName = nameof(GroundDetector);
        /// <summary>
        /// Both GroundDetector markers follow renames of their methods.
        /// </summary>
        public static readonly ProfilerMarker GroundDetectAllChars = new ProfilerMarker($"{s_GroupName}.{nameof(GroundDetector.GroundDetectAllChars)}");
        public static readonly ProfilerMarker FinalizeGroundDetectAllChars = new ProfilerMarker($"{s_GroupName}.{nameof(GroundDetector.FinalizeGroundDetectAllChars)}");
    }
    public static class SolverManagerProfiler
    {
        private static readonly string s_GroupName = nameof(SolverManager);
        /// <summary>
        /// One marker each for the update, fixed update and late update solver passes, all with
        /// literal section names.
        /// </summary>
        public static readonly ProfilerMarker UpdateAllSolvers = new ProfilerMarker($"{s_GroupName}.UpdateAllSolvers");
        public static readonly ProfilerMarker FixedUpdateAllSolvers = new ProfilerMarker($"{s_GroupName}.FixedUpdateAllSolvers");
        public static readonly ProfilerMarker LateUpdateAllSolvers = new ProfilerMarker($"{s_GroupName}.LateUpdateAllSolvers");
    }
    public static class StaticHitboxProfiler
    {
        private static readonly string s_GroupName = nameof(StaticHitbox);
        public static readonly ProfilerMarker UpdateAllStaticHitboxes = new ProfilerMarker($"{s_GroupName}.{nameof(StaticHitbox.UpdateAllStaticHitboxes)}");
    }
    public static class GameManagerProfiler
    {
        private static readonly string s_GroupName = nameof(GameManager);
        /// <summary>
        /// These two follow renames of the GameManager methods; UpdateCullableEnemies is a literal
        /// and does not.
        /// </summary>
        public static readonly ProfilerMarker UpdateItemRaycasts = new ProfilerMarker($"{s_GroupName}.{nameof(GameManager.UpdateItemRaycasts)}");
        public static readonly ProfilerMarker UpdateDoD = new ProfilerMarker($"{s_GroupName}.{nameof(GameManager.UpdateDoD)}");
        public static readonly ProfilerMarker UpdateCullableEnemies = new ProfilerMarker($"{s_GroupName}.UpdateCullableEnemies");
    }
    public static class CinemachineProfiler
    {
        private static readonly string s_ExtensionsGroupName = "CinemachineExt";
        /// <summary>
        /// A nested group, so markers here read CinemachineExt.VCamDampedCollidingOffset followed
        /// by a section name.
        /// </summary>
        private static readonly string s_CollidingOffsetGroupName = $"{s_ExtensionsGroupName}.VCamDampedCollidingOffset";
        /// <summary>
        /// Only the last identifier of the qualified nameof is used, so the section is
        /// TweenCameraDistance.
        /// </summary>
        public static readonly ProfilerMarker TweenCameraDistance = new ProfilerMarker($"{s_CollidingOffsetGroupName}.{nameof(PelbeLia.VFX.VCamDampedCollidingOffset.TweenCameraDistance)}");
        public static readonly ProfilerMarker OffsetPipelineCallback = new ProfilerMarker($"{s_CollidingOffsetGroupName}.PostPipelineStageCallback");
    }

    public static class CameraProfiler
    {
        private static readonly string s_CameraControllerGroup = nameof(CameraController);
        public static readonly ProfilerMarker CameraUpdate = new ProfilerMarker($"{s_CameraControllerGroup}.{nameof(CameraController.DoCameraUpdate)}");
        /// <summary>
        /// A fully literal name with no group prefix, unlike the other markers here.
        /// </summary>
        public static readonly ProfilerMarker RenderWaterDroplets = new ProfilerMarker("PostProcessExample.OnRenderImage (water droplets)");
    }
}
