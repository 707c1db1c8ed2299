/*
 * Creates the scene's pooled objects once and exposes them through a single shared Instance. Awake
 * instantiates maxPlayers bases plus the configured numbers of buddies, boxes, items, projectiles,
 * hit-scan effects and vehicles, and registers each one into its pool. Cleanup clears every pool,
 * both before filling and on destroy.
 */
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.ECS.RendererEvents;
using Elbevo.Game.Gameplay;
using Elbevo.Game.Gameplay.Buddy;
using UnityEngine;

namespace Elbevo.Game
{
    public class ObjectPool : MonoBehaviour
    {
        /// <summary>
        /// A public static field set by the first Awake; a second ObjectPool in the scene destroys
        /// its own GameObject instead.
        /// </summary>
        public static ObjectPool Instance;

        [SerializeField] private BoxScript boxScript;
        [SerializeField] private BuddyController buddyController;
        [SerializeField] private Item itemPrefab;
        [SerializeField] private ProjectileScript projectile;
        [SerializeField] private HitScanScript hitScan;
        [SerializeField] private VehicleScript vehicle;
        [SerializeField] private BaseManager baseManager;
        /// <summary>
        /// Pool sizes are fixed at startup, because instances are created only in Awake; allocating
        /// from an exhausted EventPool throws.
        /// </summary>
        [SerializeField] private int numBoxes = 100;
        [SerializeField] private int numBuddies = 16;
        [SerializeField] private int numItems = 50;
        [SerializeField] private int numProjectiles = 20;
        [SerializeField] private int numHitScans = 64;
        [SerializeField] private int numVehicles = 16;
        /// <summary>
        /// One base is created for each possible player.
        /// </summary>
        [SerializeField] private int maxPlayers = 4;

        public ObjectPool<BuddyController, BuddyState> BuddyPool { get; set; } = new();
        public ObjectPool<BoxScript, BoxState> BoxPool { get; set; } = new();
        public ObjectPool<BaseManager, BaseState> BasePool { get; set; } = new();
        public ObjectPool<Item, ItemState> ItemPool { get; set; } = new();
        public ObjectPool<ProjectileScript, ProjectileState> ProjectilePool { get; set; } = new();
        public ObjectPool<VehicleScript, VehicleState> VehiclePool { get; set; } = new();
        /// <summary>
        /// Hit-scan effects use EventPool, typed by the renderer shoot event rather than an entity
        /// state.
        /// </summary>
        public EventPool<HitScanScript, RendererShootEvent> HitScanPool { get; set; } = new();

        public void Awake()
        {
            if (Instance && Instance != this)
            {
                // The duplicate's own OnDestroy then clears only its own empty pools, leaving the
                // pools behind Instance intact.
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                // Starts from empty pools, so each pool holds exactly the instances created below.
                Cleanup();
                for (var i = 0; i < maxPlayers; i++)
                {
                    // Instantiate with no parent places each clone at the scene root.
                    var instance = Instantiate(baseManager);
                    BasePool.Register(instance);
                }

                for (var i = 0; i < numBuddies; i++)
                {
                    var instance = Instantiate(buddyController);
                    BuddyPool.Register(instance);
                }

                for (var i = 0; i < numBoxes; i++)
                {
                    var instance = Instantiate(boxScript);
                    BoxPool.Register(instance);
                }

                for (var i = 0; i < numItems; i++)
                {
                    var instance = Instantiate(itemPrefab);
                    ItemPool.Register(instance);
                }

                for (var i = 0; i < numProjectiles; i++)
                {
                    var instance = Instantiate(projectile);
                    ProjectilePool.Register(instance);
                }

                for (var i = 0; i < numHitScans; i++)
                {
                    var instance = Instantiate(hitScan);
                    HitScanPool.Register(instance);
                }

                for (var i = 0; i < numVehicles; i++)
                {
                    var instance = Instantiate(vehicle);
                    VehiclePool.Register(instance);
                }
            }
        }

        public void Cleanup()
        {
            BuddyPool.Clear();
            BoxPool.Clear();
            BasePool.Clear();
            ItemPool.Clear();
            ProjectilePool.Clear();
            HitScanPool.Clear();
            VehiclePool.Clear();
        }

        /// <summary>
        /// Cleanup only calls Clear; no pooled GameObject is destroyed here.
        /// </summary>
        private void OnDestroy() => Cleanup();
    }
}
