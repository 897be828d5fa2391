using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Defs = LiftOff.Defs;

namespace LiftOff.Tests
{
    // The pieces a stage scene carries (targets, enemies, boosters and pickups, scenery), each made on a GameObject
    // in a stage as the scene has it: the stage, its camera, the base scene's sound mod manager, and the fox.
    [Collection("Saved game")]
    public class StageObjectsTests
    {
        readonly GameStage m_Stage;

        public StageObjectsTests()
        {
            GameReset.NewSave();
            new GameObject("Sound Mod Manager").AddComponent<SoundModManager>();
            m_Stage = GameReset.BareStage();
            m_Stage.main_camera = new GameObject("Main Camera").AddComponent<Camera>();
        }

        void SetState(Defs.InGameState state)
        {
            typeof(GameStage).GetField("m_GameState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_Stage, state);
        }

        // The fox after the countdown: lifted off (physics on), the stage playing.
        PlayerCharacter FlyingFox()
        {
            PlayerCharacter fox = new GameObject("Fox").AddComponent<PlayerCharacter>();
            fox.transform.position = new Vector3(0f, 300f, 0f);
            m_Stage.pc = fox;
            Engine.Step();
            fox.liftOff();
            SetState(Defs.InGameState.INGAME);
            return fox;
        }

        static T Make<T>(string name, Vector3 at) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.position = at;
            return go.AddComponent<T>();
        }

        // 18: the fox lands on a flower and rides its rocket up; that rocket carries it into a second flower,
        // which it hops onto in turn: each flower scores, and the fox keeps climbing on the newest rocket.
        [Fact]
        public void FoxChainsFromFlowerToFlower_EachScoring()
        {
            PlayerCharacter fox = FlyingFox();
            BasicTarget first = Make<BasicTarget>("Flower 1", new Vector3(0f, 300f, 0f));
            BasicTarget second = Make<BasicTarget>("Flower 2", new Vector3(0f, 360f, 0f));
            Engine.Step();
            BasicRocket firstRocket = first.pc_rocket, secondRocket = second.pc_rocket;

            first.SendMessage("OnCollisionEnter", new Collision(fox.collider));
            Assert.Same(firstRocket, fox.players_rocket);
            Assert.True(fox.LiftedOff);
            Assert.Equal(100, m_Stage.Totals.FlowerocketsScore);
            Engine.Step();
            Assert.False(first);

            second.SendMessage("OnCollisionEnter", new Collision(firstRocket.collider));
            Assert.Same(secondRocket, fox.players_rocket);
            Assert.Same(fox.transform, secondRocket.transform.parent);
            Assert.Equal(2, m_Stage.Totals.FlowerocketsDetonated);
            Assert.Equal(200, m_Stage.Totals.FlowerocketsScore);
            float y = fox.transform.position.y;
            Engine.Run(10);
            Assert.False(second);
            Assert.True(fox.transform.position.y > y);
            Assert.Empty(Engine.Errors);
        }

        // A closed flower (defense) only opens when a rocket hits it: nobody rides it and it scores nothing yet.
        [Fact]
        public void ClosedFlowerOpensOnARocketInsteadOfLaunching()
        {
            PlayerCharacter fox = FlyingFox();
            BasicTarget flower = Make<BasicTarget>("Closed Flower", Vector3.zero);
            flower.defense = 1;
            BasicRocket stray = Make<BasicRocket>("Stray Rocket", new Vector3(50f, 0f, 0f));
            Engine.Step();
            BasicRocket carried = flower.pc_rocket;

            flower.SendMessage("OnCollisionEnter", new Collision(stray.collider));
            Assert.Equal(0, flower.defense);
            Assert.Same(carried, flower.pc_rocket);
            Assert.Equal(0, m_Stage.Totals.FlowerocketsScore);
            Engine.Step();
            Assert.True(flower);
            Assert.Empty(Engine.Errors);
        }

        // 19: a medium tank takes two hits; the same rocket hitting twice counts once. The second rocket blows it up:
        // it scores as an enemy and leaves its explosion behind.
        [Fact]
        public void MediumTankExplodesOnTheSecondRocket_NotTheSameRocketTwice()
        {
            FlyingFox();
            TankTarget tank = Make<TankTarget>("Tank", new Vector3(0f, 0f, 40f));
            tank.tank_size = TankTarget.TankSize.MED;
            BasicRocket one = Make<BasicRocket>("Rocket 1", new Vector3(0f, -10f, 40f));
            BasicRocket two = Make<BasicRocket>("Rocket 2", new Vector3(5f, -10f, 40f));
            Engine.Step();

            tank.SendMessage("OnCollisionEnter", new Collision(one.collider));
            tank.SendMessage("OnCollisionEnter", new Collision(one.collider));
            Engine.Step();
            Assert.True(tank);
            Assert.Equal(0, m_Stage.Totals.EnemiesScore);

            tank.SendMessage("OnCollisionEnter", new Collision(two.collider));
            Engine.Step();
            Assert.False(tank);
            Assert.Equal(400, m_Stage.Totals.EnemiesScore);
            ExpiringTankObject wreck = UnityEngine.Object.FindObjectsOfType(typeof(ExpiringTankObject)).Cast<ExpiringTankObject>().Single();
            Assert.NotNull(wreck.GetComponentInChildren<TankExplosion>());
            Assert.Equal(new Vector3(0f, 0f, 40f), wreck.transform.position);
            Assert.Empty(Engine.Errors);
        }

        // A projectile (a shell of the bosses' guns) brings its own rigidbody, flies as launched and is gone after 5 s.
        [Fact]
        public void ProjectileFliesAsLaunchedAndExpires()
        {
            Projectile shell = Make<Projectile>("Shell", new Vector3(0f, 100f, 0f));
            shell.Launch(new Vector3(0f, 0f, 60f));
            Engine.Run(30);
            Assert.InRange(shell.transform.position.z, 55f, 65f);
            Assert.True(shell.transform.position.y < 100f);
            Engine.Run(121);
            Assert.False(shell);
            Assert.Empty(Engine.Errors);
        }

        // A deadly cloud grows over its duration and takes the fox out of control when it touches it.
        [Fact]
        public void DeadlyCloudTakesTheFoxsControl()
        {
            PlayerCharacter fox = FlyingFox();
            DeadlyCloud cloud = Make<DeadlyCloud>("Cloud", fox.transform.position);
            Engine.Run(30);
            Assert.InRange(cloud.transform.localScale.x, 0.15f, 0.25f);
            Assert.True(fox.HasControl);
            cloud.SendMessage("OnTriggerEnter", fox.collider);
            Assert.False(fox.HasControl);
            Engine.Run(5);
            Assert.Empty(Engine.Errors);
        }

        // 20: a 50-point foxfire pickup goes to the stage's foxfire tally once, however often the fox touches it,
        // and is gone the next frame.
        [Fact]
        public void FoxfirePickupCountsOnce()
        {
            PlayerCharacter fox = FlyingFox();
            FoxfireCollectible pickup = Make<FoxfireCollectible>("Foxfire", new Vector3(0f, 20f, 0f));
            pickup.SetScore(50);
            Engine.Step();

            pickup.SendMessage("OnTriggerEnter", fox.collider);
            pickup.SendMessage("OnTriggerEnter", fox.collider);
            Assert.Equal(50, m_Stage.Totals.FoxfireScore);
            Assert.Equal(1, m_Stage.Totals.FoxfireCollected);
            Engine.Step();
            Assert.False(pickup);
            Assert.Empty(Engine.Errors);
        }

        // A booster pushes the flying fox along its forward every physics step while the fox is inside it,
        // and stops when the fox leaves.
        [Fact]
        public void BoosterPushesTheFlyingFoxAlongItsForward()
        {
            PlayerCharacter fox = FlyingFox();
            Booster booster = Make<Booster>("Booster", fox.transform.position);
            Engine.Step();
            booster.SendMessage("OnTriggerEnter", fox.collider);
            Assert.Equal(0f, fox.rigidbody.velocity.z, 3);
            // Launched (as a flower does), the fox is taken by the booster.
            fox.Launch(new Vector3(0f, 20f, 0f));

            booster.SendMessage("OnTriggerEnter", fox.collider);
            Engine.Run(5);
            float pushed = fox.rigidbody.velocity.z;
            Assert.True(pushed > 0f);
            Assert.Equal(0f, fox.rigidbody.velocity.x, 3);

            booster.SendMessage("OnTriggerExit", fox.collider);
            Engine.Run(5);
            Assert.True(fox.rigidbody.velocity.z <= pushed + 0.001f);
            Assert.Empty(Engine.Errors);
        }

        // 21: the falling scenery waits while the stage is being played; once the finale is reached it falls
        // at its speed until it reaches its depth, and the camera shake is taken off at the end.
        [Fact]
        public void FallingEnvironmentFallsAfterPlayToItsDepth()
        {
            FlyingFox();
            FallingEnvironment rock = Make<FallingEnvironment>("Rock", new Vector3(0f, 10f, 0f));
            rock.m_FallingSpeed = -30f;
            rock.m_MaxFallDepth = 0f;
            FallingEnvironmentController controller = new GameObject("Falling").AddComponent<FallingEnvironmentController>();
            controller.m_FallingEnvironments.Add(rock);
            controller.m_ShakeyCam = controller.gameObject.AddComponent<ShakeyCam>();
            controller.m_ShakeyCam.m_FallingEnvironmentController = controller;

            Engine.Run(10);
            Assert.Equal(10f, rock.transform.position.y, 3);
            Assert.True(controller.ObjectsFalling);

            SetState(Defs.InGameState.FINALE_COMPLETE_WIN);
            Engine.Run(5);
            Assert.True(rock.Activated);
            Assert.InRange(rock.transform.position.y, 0.1f, 9.9f);
            Engine.Run(30);
            Assert.True(rock.DoneFalling);
            Assert.False(controller.ObjectsFalling);
            Assert.InRange(rock.transform.position.y, -1.01f, 0f);

            SetState(Defs.InGameState.RESULTS_LOOP);
            Engine.Run(2);
            Assert.Null(controller.GetComponent<ShakeyCam>());
            Assert.Empty(Engine.Errors);
        }

        // A path follower waits at its first point, travels to the second in its transit time, waits, and comes back.
        [Fact]
        public void PathFollowerShuttlesBetweenItsPoints()
        {
            PathFollower lift = Make<PathFollower>("Lift", new Vector3(0f, 10f, 0f));
            lift.pos2 = new Vector3(30f, 0f, 0f);
            Engine.Step();
            Assert.Equal(new Vector3(0f, 10f, 0f), lift.transform.position);
            Engine.Run(45);
            Assert.InRange(lift.transform.position.x, 10f, 20f);
            Engine.Run(30);
            Assert.Equal(30f, lift.transform.position.x, 3);
            Engine.Run(35);
            Assert.InRange(lift.transform.position.x, 5f, 25f);
            Assert.Equal(10f, lift.transform.position.y, 3);
            Assert.Empty(Engine.Errors);
        }
    }
}
