using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Defs = LiftOff.Defs;

namespace LiftOff.Tests
{
    // In a stage: a flower target launching the rocket it carries, and the mega tank boss leaving its first phase.
    // The engine and the saved game are global: these run in the same collection as the other tests that use them.
    [Collection("Saved game")]
    public class GameplayTests
    {
        readonly GameStage m_Stage;
        readonly PlayerCharacter m_Fox;

        public GameplayTests()
        {
            GameReset.NewSave();
            // The shipped assets, and the boss's intermission cut-scene, which they don't hold.
            GameReset.OwnResources(("Boss/intermission1.xml", "<Cutscene></Cutscene>"));
            m_Stage = GameReset.BareStage();

            // The fox stands by: awake, but not playing.
            m_Fox = new GameObject("Fox").AddComponent<PlayerCharacter>();
            // The fox stays disabled so it takes no turn in the steps. The stage still has it as
            // its player.
            m_Fox.enabled = false;
            m_Stage.pc = m_Fox;
        }

        // A rocket from another flower hits this one: the flower launches the rocket it carries, which rises
        // under gravity over the frames and bursts into a firework at the top of its flight.
        [Fact]
        public void FlowerLaunchesItsRocket_WhichBurstsAtTheTopOfItsFlight()
        {
            BasicTarget flower = new GameObject("Flower").AddComponent<BasicTarget>();
            flower.transform.position = new Vector3(10f, 0f, 20f);
            BasicRocket incoming = new GameObject("Petal Rocket").AddComponent<BasicRocket>();
            incoming.transform.position = new Vector3(10f, 0f, 0f);
            // One frame runs first: only after it does the flower carry its rocket, parented and
            // kinematic.
            Engine.Step();

            BasicRocket rocket = flower.pc_rocket;
            Assert.NotNull(rocket);
            Assert.Same(flower.transform, rocket.transform.parent);
            Assert.True(rocket.rigidbody.isKinematic);

            // The hit is delivered as a message with a collision built from the incoming rocket's
            // collider, not through physics.
            flower.SendMessage("OnCollisionEnter", new Collision(incoming.collider));
            Assert.Null(flower.pc_rocket);
            Assert.False(rocket.rigidbody.isKinematic);
            // The launch is an impulse: the rising speed is launch_vector.y divided by the
            // rocket's mass.
            Assert.Equal(flower.launch_vector.y / rocket.rigidbody.mass, rocket.rigidbody.velocity.y, 3);

            Engine.Step();
            // The flower's destruction was queued and happens on this step. The rocket was
            // unparented first, so it lives on.
            Assert.False(flower);
            Assert.True(rocket);
            Assert.Null(rocket.transform.parent);

            // Three seconds on, it still climbs.
            Engine.Run(90);
            Assert.True(rocket);
            Assert.True(rocket.rigidbody.velocity.y > 0f);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(MeshBurstEffect)));

            // The top is 50/9.81 s after the launch, some 127 m up.
            Engine.Run(90);
            Assert.False(rocket);
            MeshBurstEffect burst = UnityEngine.Object.FindObjectsOfType(typeof(MeshBurstEffect)).Cast<MeshBurstEffect>().Single();
            Assert.True(burst.detonated);
            Assert.True(burst.isDetonating());
            Assert.InRange(burst.transform.position.y, 120f, 128f);
            // The rocket only rises, so the burst keeps the flower's x of 10 and z of 20.
            Assert.Equal(10f, burst.transform.position.x, 3);
            Assert.Equal(20f, burst.transform.position.z, 3);
            Assert.Empty(Engine.Errors);
        }

        // The boss takes three hits in its first phase; the third ends the phase: the intermission plays and the
        // second phase of the tank takes over.
        [Fact]
        public void MegaTankLeavesPhaseOneOnTheThirdHit()
        {
            GameObject bossParent = new GameObject("Boss Path");
            GameObject boss = new GameObject("Mega Tank");
            boss.transform.parent = bossParent.transform;
            MegaTank tank = boss.AddComponent<MegaTank>();

            BossEncounter encounter = m_Stage.gameObject.AddComponent<BossEncounter>();
            // The navigation arrays have the length of three phases but hold null entries. Nothing
            // here reads them.
            encounter.m_Phase1BossNavi = new MotionNavi[3];
            encounter.m_Phase2BossNavi = new MotionNavi[3];
            encounter.m_Phase1Turrets = new FortTurret[0];
            encounter.m_Phase1ChangeExplosives = new GameObject("Phase 1 Explosives");
            // This loads the intermission written into the test's own resources in the
            // constructor. The path carries no .xml extension.
            encounter.m_IntermissionCutscenes = new[] { (TextAsset)Resources.Load("Boss/intermission1", typeof(TextAsset)) };
            encounter.BossMegaTank = tank;
            encounter.TheBoss = boss;
            encounter.BossParent = bossParent.transform;
            m_Stage.BossFight = encounter;
            // m_Hud is private, so it is set by reflection. The HUD object is inactive, so its own
            // set-up does not run.
            typeof(GameStage).GetField("m_Hud", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(m_Stage, InactiveHud());

            encounter.NextPhase();
            Assert.Equal(Defs.Phase.P1, encounter.CurrentPhase);
            // What the tank's Start does once its model is loaded (the model's parts are not in these assets).
            tank.Phase1.enabled = true;

            // Two hits keep phase 1 running; the third hit below ends it.
            encounter.DoDamage();
            encounter.DoDamage();
            Assert.Equal(Defs.Phase.P1, encounter.CurrentPhase);
            Assert.True(tank.Phase1.enabled);
            Assert.False(tank.Phase2.enabled);

            encounter.DoDamage();
            Assert.Equal(Defs.Phase.P2, encounter.CurrentPhase);
            Assert.False(tank.Phase1.enabled);
            Assert.True(tank.Phase2.enabled);
            Assert.True(encounter.Alive);
            Assert.Empty(Engine.Errors);
        }

        static InGameHud InactiveHud()
        {
            GameObject hud = new GameObject("Hud");
            hud.SetActive(false);
            return hud.AddComponent<InGameHud>();
        }
    }
}
