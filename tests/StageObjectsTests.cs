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
            // The base scene's sound mod manager, made by hand since no scene is loaded.
            new GameObject("Sound Mod Manager").AddComponent<SoundModManager>();
            m_Stage = GameReset.BareStage();
            m_Stage.main_camera = new GameObject("Main Camera").AddComponent<Camera>();
        }

        void SetState(Defs.InGameState state)
        {
            // m_GameState is private; it is set directly so a test can put the stage in any state
            // without playing up to it.
            typeof(GameStage).GetField("m_GameState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_Stage, state);
        }

        // The fox after the countdown: lifted off (physics on), the stage playing.
        PlayerCharacter FlyingFox()
        {
            PlayerCharacter fox = new GameObject("Fox").AddComponent<PlayerCharacter>();
            fox.transform.position = new Vector3(0f, 300f, 0f);
            m_Stage.pc = fox;
            // One frame so the fox's start-up runs before liftOff.
            Engine.Step();
            fox.liftOff();
            // Set after liftOff, so the stage counts as playing only once the fox flies.
            SetState(Defs.InGameState.INGAME);
            return fox;
        }

        // Off the fox's path, where the engine finds no contact: the test brings the touch itself.
        static readonly Vector3 Aside = new Vector3(0f, 0f, 50f);

        static T Make<T>(string name, Vector3 at) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.position = at;
            return go.AddComponent<T>();
        }

        // 18: the fox falls onto a flower and rides its rocket up; that rocket carries it into a second flower,
        // which it hops onto in turn: each flower scores, and the fox keeps climbing on the newest rocket.
        [Fact]
        public void FoxChainsFromFlowerToFlower_EachScoring()
        {
            PlayerCharacter fox = FlyingFox();
            // Flower 1 is 10 below the fox, which falls onto it; flower 2 is 30 above, in the path
            // of the first rocket.
            BasicTarget first = Make<BasicTarget>("Flower 1", new Vector3(0f, 290f, 0f));
            BasicTarget second = Make<BasicTarget>("Flower 2", new Vector3(0f, 330f, 0f));
            // One frame so each flower makes the rocket it will hand over.
            Engine.Step();
            BasicRocket firstRocket = first.pc_rocket, secondRocket = second.pc_rocket;

            // At most 60 frames (2 s) to reach the first flower.
            for (int i = 0; i < 60 && fox.players_rocket == null; i++)
                Engine.Step();
            Assert.Same(firstRocket, fox.players_rocket);
            Assert.True(fox.LiftedOff);
            // 100 a flower: 100 after the first, 200 after the second.
            Assert.Equal(100, m_Stage.Totals.FlowerocketsScore);
            Engine.Step();
            // False once the Unity object is destroyed, a frame after the fox takes its rocket.
            Assert.False(first);

            for (int i = 0; i < 60 && fox.players_rocket == firstRocket; i++)
                Engine.Step();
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
            // A defense of 1: one rocket hit brings it to 0 and opens it.
            flower.defense = 1;
            // 50 to the side, so it meets nothing by itself; the collision is sent by hand.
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
            // The same rocket twice: counted as one hit.
            tank.SendMessage("OnCollisionEnter", new Collision(one.collider));
            Engine.Step();
            Assert.True(tank);
            Assert.Equal(0, m_Stage.Totals.EnemiesScore);

            tank.SendMessage("OnCollisionEnter", new Collision(two.collider));
            Engine.Step();
            Assert.False(tank);
            // 400 for a medium tank.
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
            // Along z at 60: after 30 frames (1 s) about 60, kept within 55..65 while gravity
            // takes y below 100.
            shell.Launch(new Vector3(0f, 0f, 60f));
            Engine.Run(30);
            Assert.InRange(shell.transform.position.z, 55f, 65f);
            Assert.True(shell.transform.position.y < 100f);
            // 30 + 121 = 151 frames, just past 5 s at 30 a second.
            Engine.Run(121);
            Assert.False(shell);
            Assert.Empty(Engine.Errors);
        }

        // A deadly cloud grows over its duration and takes the fox out of control when it touches it.
        [Fact]
        public void DeadlyCloudTakesTheFoxsControl()
        {
            PlayerCharacter fox = FlyingFox();
            DeadlyCloud cloud = Make<DeadlyCloud>("Cloud", fox.transform.position + Aside);
            Engine.Run(30);
            // 30 frames in, the cloud's scale is between 0.15 and 0.25.
            Assert.InRange(cloud.transform.localScale.x, 0.15f, 0.25f);
            Assert.True(fox.HasControl);
            cloud.SendMessage("OnTriggerEnter", fox.collider);
            Assert.False(fox.HasControl);
            Engine.Run(5);
            Assert.Empty(Engine.Errors);
        }

        // A mortar that hits the fox takes its control for a second; a second hit within that second doesn't keep it.
        [Fact]
        public void FoxHitByTwoMortarsGetsItsControlBack()
        {
            PlayerCharacter fox = FlyingFox();
            MortarRocket mortar = Make<MortarRocket>("Mortar", fox.transform.position + Aside);
            // The mortar brings no collider of its own; one is added for the Collision.
            mortar.gameObject.AddComponent<SphereCollider>();
            fox.SendMessage("OnCollisionEnter", new Collision(mortar.collider));
            Engine.Run(10);
            // The second hit comes 10 frames (a third of a second) after the first.
            fox.SendMessage("OnCollisionEnter", new Collision(mortar.collider));
            Assert.False(fox.HasControl);
            // 60 frames, 2 s after the second hit: the control is back.
            Engine.Run(60);
            Assert.True(fox.HasControl);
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
            // A second touch before the pickup is gone adds nothing.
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
            Booster booster = Make<Booster>("Booster", fox.transform.position + Aside);
            Engine.Step();
            booster.SendMessage("OnTriggerEnter", fox.collider);
            // Not yet launched, the fox is not taken: its z speed stays 0.
            Assert.Equal(0f, fox.rigidbody.velocity.z, 3);
            // Launched (as a flower does), the fox is taken by the booster.
            fox.Launch(new Vector3(0f, 20f, 0f));

            booster.SendMessage("OnTriggerEnter", fox.collider);
            Engine.Run(5);
            float pushed = fox.rigidbody.velocity.z;
            Assert.True(pushed > 0f);
            // Pushed along the booster's forward only (+z at its default rotation): x stays 0.
            Assert.Equal(0f, fox.rigidbody.velocity.x, 3);

            booster.SendMessage("OnTriggerExit", fox.collider);
            Engine.Run(5);
            // After the exit no further push; 0.001 allows for float rounding.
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
            // Falling 30 a second from 10 to a depth of 0 takes a third of a second, 10 frames.
            rock.m_FallingSpeed = -30f;
            rock.m_MaxFallDepth = 0f;
            FallingEnvironmentController controller = new GameObject("Falling").AddComponent<FallingEnvironmentController>();
            controller.m_FallingEnvironments.Add(rock);
            controller.m_ShakeyCam = controller.gameObject.AddComponent<ShakeyCam>();
            controller.m_ShakeyCam.m_FallingEnvironmentController = controller;

            // While the stage is playing the rock does not move.
            Engine.Run(10);
            Assert.Equal(10f, rock.transform.position.y, 3);
            Assert.True(controller.ObjectsFalling);

            SetState(Defs.InGameState.FINALE_COMPLETE_WIN);
            Engine.Run(5);
            Assert.True(rock.Activated);
            // 5 frames (a sixth of a second) at 30 a second is a fall of 5, so y is near 5.
            Assert.InRange(rock.transform.position.y, 0.1f, 9.9f);
            Engine.Run(30);
            Assert.True(rock.DoneFalling);
            Assert.False(controller.ObjectsFalling);
            // Stopped at its depth, at most one frame's fall past it.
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
            // pos2 is taken from the start: y stays 10 throughout.
            lift.pos2 = new Vector3(30f, 0f, 0f);
            Engine.Step();
            Assert.Equal(new Vector3(0f, 10f, 0f), lift.transform.position);
            // 45 frames in it is on its way; 30 more see it at x 30; 35 more, back on the way
            // home.
            Engine.Run(45);
            Assert.InRange(lift.transform.position.x, 10f, 20f);
            Engine.Run(30);
            Assert.Equal(30f, lift.transform.position.x, 3);
            Engine.Run(35);
            Assert.InRange(lift.transform.position.x, 5f, 25f);
            Assert.Equal(10f, lift.transform.position.y, 3);
            Assert.Empty(Engine.Errors);
        }

        static T Child<T>(Component parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            // A Transform cannot be added; a new GameObject already has one.
            return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
        }

        static GameObject Clips(GameObject go, params string[] clips)
        {
            Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            // Empty clips under the names the scripts play.
            foreach (string c in clips) a.AddClip(new AnimationClip(), c);
            return go;
        }

        // A finale as its scene sets it: the bullseye (mesh, direct hit, bull's rocket), two side rockets, four petals
        // (their mesh, flap animation and 2x spot), petal i launching at 80 + 25 i (a colour rank each).
        static FinaleTarget Finale(out FinalePetalTarget[] petals)
        {
            // Set aside, so the fox meets it only through the messages the test sends.
            FinaleTarget finale = Make<FinaleTarget>("Finale", new Vector3(0f, 300f, 0f) + Aside);
            FinaleBullseyeTarget bulls = finale.m_Bullseye = Child<FinaleBullseyeTarget>(finale, "Bullseye");
            bulls.launch_vector = new Vector3(0f, 130f, 0f);
            bulls.m_BullseyeMesh = Clips(Child<MeshRenderer>(bulls, "bulls").gameObject, "Take 001");
            bulls.m_DirectHit = Child<FinaleDirectHit>(bulls, "DirectHit");
            bulls.m_DirectHit.m_ParentFinaleBullseye = bulls;
            Clips(bulls.m_DirectHit.gameObject, "Take 001");
            bulls.m_BullsRocket = Child<BasicRocket>(bulls, "Bull's Rocket");
            finale.m_AdjacentLeftRocket = Child<BasicRocket>(finale, "Left");
            finale.m_AdjacentRightRocket = Child<BasicRocket>(finale, "Right");
            finale.m_Petals = new Transform[4];
            petals = new FinalePetalTarget[4];
            for (int i = 0; i < 4; i++)
            {
                FinalePetalTarget p = petals[i] = Child<FinalePetalTarget>(finale.m_Petals[i] = Child<Transform>(finale, "Petal " + i), "Target");
                // Launch 80, 105, 130, 155 for petals 0 to 3.
                p.launch_vector = new Vector3(0f, 80f + 25f * i, 0f);
                p.m_PetalMesh = Child<MeshRenderer>(p, "Mesh").gameObject;
                p.m_ColliderMesh = p.gameObject.AddComponent<MeshCollider>();
                p.m_FinaleFlowerPetalAnimation = Child<FinaleFlowerPetalAnimation>(p, "Flap");
                Clips(p.m_FinaleFlowerPetalAnimation.gameObject, "Hit", "Flap", "Direct");
                p.m_FinalePetalTarget2x = Child<FinalePetalTarget2x>(p, "2x");
                p.m_FinalePetalTarget2x.m_Parent = p;
                p.m_PetalRenderers = new Renderer[] { p.m_PetalMesh.renderer };
                p.m_2XRenderers = new Renderer[0];
                p.m_ParticleFxParentNodes = new Transform[] { Child<Transform>(p, "Fx") };
            }
            return finale;
        }

        // 18, the finale: where the fox lands decides its score: a petal by its colour rank (its launch strength), a
        // petal's 2x spot twice that, the bullseye's direct hit twice the bullseye's, which carries the fox up on the
        // bull's rocket. Each finale then goes off, petals and all.
        [Fact]
        public void FinaleScoresByWhereTheFoxLands()
        {
            PlayerCharacter fox = FlyingFox();
            FinaleTarget first = Finale(out FinalePetalTarget[] petals), second = Finale(out FinalePetalTarget[] petals2), third = Finale(out _);
            Engine.Step();

            petals[2].SendMessage("OnCollisionEnter", new Collision(fox.collider));
            Engine.Run(3);
            // Petal 2 (launch 130) scores 400; petal 1 (launch 105) scores 300, doubled on its 2x
            // spot; the bullseye's 400 doubled by the direct hit.
            Assert.Equal(400, m_Stage.Totals.FinalesScore);
            petals2[1].m_FinalePetalTarget2x.SendMessage("OnCollisionEnter", new Collision(fox.collider));
            Engine.Run(3);
            Assert.Equal(400 + 2 * 300, m_Stage.Totals.FinalesScore);
            BasicRocket bullsRocket = third.m_Bullseye.m_BullsRocket;
            third.m_Bullseye.m_DirectHit.SendMessage("OnCollisionEnter", new Collision(fox.collider));
            // The direct hit hands the bull's rocket to the fox at once.
            Assert.Same(bullsRocket, fox.players_rocket);
            Engine.Run(10);
            Assert.Equal(400 + 2 * 300 + 2 * 400, m_Stage.Totals.FinalesScore);
            // Each Unity object tests false once destroyed.
            Assert.False(first || second || third);
            Assert.All(petals.Concat(petals2), p => Assert.False(p));
            Assert.Empty(Engine.Errors);
        }

        // 19: a small UFO seen by a camera charges and sends out its electric pulse; one rocket brings it down: it scores
        // as an enemy. Its wreck, and a tank's, go once their explosions' flames have died down.
        [Fact]
        public void UfoPulsesAndItsWreckBurnsOut()
        {
            // Kinematic so the fox stays put over the 300 frames.
            FlyingFox().rigidbody.isKinematic = true;
            UFOTarget ufo = Make<UFOTarget>("UFO", new Vector3(0f, 0f, 100f));
            ufo.gameObject.AddComponent<SphereCollider>();
            GameObject model = ufo.target_model = Clips(Child<MeshRenderer>(ufo, "Model").gameObject, "Death", "Idle");
            // A mesh gives the model's renderer something for the camera to see.
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { Vector3.zero, Vector3.up };
            model.AddComponent<MeshFilter>().sharedMesh = mesh;
            ufo.m_VisibilityRef = model.GetComponent<MeshRenderer>();
            ufo.m_TankRenderers = ufo.m_MegatankRenderers = new MeshRenderer[0];
            ufo.m_ElectroSphere = Child<SphereCollider>(ufo, "Electro Sphere").transform;
            ufo.m_Electrowave = Child<Pulsewave>(ufo, "Electrowave");
            // A camera 50 in front of the UFO, so it counts as seen.
            Make<Camera>("Camera", new Vector3(0f, 0f, 50f));
            bool pulsed = false;
            // At most 300 frames (10 s) for one pulse to finish.
            for (int i = 0; i < 300 && !pulsed; i++, Engine.Step())
                pulsed = ufo.m_Electrowave.Finished;
            Assert.True(pulsed);
            Assert.Same(ufo.transform, ufo.m_Electrowave.transform.parent);

            BasicRocket rocket = Make<BasicRocket>("Rocket", new Vector3(0f, -10f, 100f));
            Engine.Step();
            ufo.SendMessage("OnCollisionEnter", new Collision(rocket.collider));
            Engine.Step();
            Assert.False(ufo);
            // 250 for a small UFO.
            Assert.Equal(250, m_Stage.Totals.EnemiesScore);
            // A tank's wreck burns out as well.
            TankTarget tank = Make<TankTarget>("Tank", new Vector3(0f, 0f, 40f));
            BasicRocket second = Make<BasicRocket>("Rocket 2", new Vector3(0f, -10f, 40f));
            Engine.Step();
            tank.SendMessage("OnCollisionEnter", new Collision(second.collider));
            Engine.Step();
            // The UFO's wreck and the tank's.
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(ExpiringTankObject)).Length);
            // 12 s at 30 a second.
            Engine.Run(12 * 30);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(ExpiringTankObject)));
            Assert.Empty(Engine.Errors);
        }

        // 19: the boss fight end to end: the mega tank's three hits in phase 1, each the fox's rocket from a flower, a
        // cut-scene, three in phase 2, after which the Grand Marshal stands where it fell; the ground of phase 1 breaks
        // and falls, that of phase 2 is absorbed; three hits on the Marshal, a cut-scene, and the fox's rocket finishes it off.
        [Fact]
        public void BossFightRunsThroughItsPhases()
        {
            // Each cut-scene only waits a second.
            const string scene = "<Scene>\n\t<WaitForTime time=\"1\"/>\n</Scene>\n";
            GameReset.OwnResources(("Boss/1.xml", scene), ("Boss/2.xml", scene), ("Boss/3.xml", scene));
            PlayerCharacter fox = FlyingFox();
            Transform bossParent = new GameObject("Boss Path").transform;
            Vector3 bossAt = new Vector3(0f, 300f, 100f);
            MegaTank tank = Make<MegaTank>("Mega Tank", bossAt);
            tank.transform.parent = bossParent;
            // The fight runs its coroutines on an active object (the stage here is kept inactive).
            BossEncounter fight = new GameObject("Boss Fight").AddComponent<BossEncounter>();
            // The GameStage on the fight's object is turned off so m_Stage stays the current
            // stage.
            fight.GetComponent<GameStage>().enabled = false;
            GameManager.instance.current_stage = m_Stage;
            fight.m_Phase1BossNavi = new MotionNavi[3];
            fight.m_Phase2BossNavi = new MotionNavi[3];
            fight.m_Phase3BossNavi = new MotionNavi[3];
            fight.m_Phase1Turrets = fight.m_Phase2Turrets = fight.m_Phase3Turrets = new FortTurret[0];
            fight.m_Phase1ChangeExplosives = new GameObject("Explosives 1");
            fight.m_Phase2ChangeExplosives = new GameObject("Explosives 2");
            fight.m_IntermissionCutscenes = new[] { "1", "2", "3" }.Select(n => (TextAsset)Resources.Load("Boss/" + n, typeof(TextAsset))).ToArray();
            fight.m_EnvironmentNode = new GameObject("Environment");
            Transform[] ground = new Transform[3];
            // Each piece of ground under its own group.
            for (int i = 0; i < 3; i++)
                ground[i] = Child<Transform>(Child<Transform>(fight.m_EnvironmentNode.transform, "Group " + i), "Piece " + i);
            fight.BossMegaTank = tank;
            fight.TheBoss = tank.gameObject;
            fight.BossParent = bossParent;
            m_Stage.BossFight = fight;
            GameObject hud = new GameObject("Hud");
            hud.SetActive(false);
            typeof(GameStage).GetField("m_Hud", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_Stage, hud.AddComponent<InGameHud>());
            Engine.Step();
            fight.Init();
            fight.NextPhase();
            Engine.Run(3);
            Assert.NotNull(tank.meshObject);

            System.Action<System.Action, Defs.Phase> threeHits = (hit, next) =>
            {
                // Three hits, 3 frames after each; then at most 90 frames (3 s) for the cut-scene
                // and the change of phase.
                for (int i = 0; i < 3; i++, Engine.Run(3)) hit();
                for (int i = 0; i < 90 && fight.CurrentPhase != next; i++) Engine.Step();
                Assert.Equal(next, fight.CurrentPhase);
            };
            // Phase 1: the fox meets a flower (on the Target layer, as a scene has it) and rides its rocket, which reaches
            // the tank (sent, the two kept apart: the fox's sphere, which holds its rocket's, would meet the tank first);
            // the tank throws the rocket off and the fox back up from the tank's height. The fox is then held still.
            threeHits(() =>
            {
                Assert.Equal(Defs.Phase.P1, fight.CurrentPhase);
                // Placed on the fox, which takes its rocket on the next frame.
                Make<BasicTarget>("Flower", fox.transform.position).gameObject.layer = Layer.Target;
                Engine.Step();
                Rocket rocket = fox.players_rocket;
                tank.SendMessage("OnCollisionEnter", new Collision(rocket.collider));
                Assert.Null(fox.players_rocket);
                Assert.Null(rocket.transform.parent);
                Assert.Equal(bossAt.y, fox.transform.position.y);
            }, Defs.Phase.P2);
            Assert.True(tank.Phase2.enabled);
            // Held still so it does not fall away through the later phases.
            fox.rigidbody.isKinematic = true;
            threeHits(fight.DoDamage, Defs.Phase.P3);
            Assert.False(tank);
            UltimateTank marshal = fight.BossUltimaTank;
            Assert.Same(marshal.gameObject, fight.TheBoss);
            Assert.Equal(bossAt, marshal.transform.position);
            // 70 frames for the ground of the first phases to break and fall.
            Engine.Run(70);
            Assert.NotNull(ground[0].rigidbody);
            Assert.False(ground[2]);
            threeHits(fight.DoDamage, Defs.Phase.P4);

            BasicRocket ride = Make<BasicRocket>("Ride", fox.transform.position);
            Engine.Step();
            // Set by hand as the fox's rocket, so the last hit counts as the fox's.
            fox.players_rocket = ride;
            marshal.SendMessage("OnCollisionEnter", new Collision(ride.collider));
            Assert.Equal(Defs.Phase.Defeated, fight.CurrentPhase);
            Assert.False(fight.Alive);
            Assert.Empty(Engine.Errors);
        }

        // 20: a tornado catches the fox in its funnel and flings it out when it leaves; a black hole sends the fox that
        // enters one portal out of its pair, along that portal's up at the pair's least force; leaves the fox passes
        // through blow about it.
        [Fact]
        public void TornadoAndBlackHoleCarryTheFox_LeavesBlowAboutIt()
        {
            PlayerCharacter fox = FlyingFox();
            TornadoBooster tornado = Make<TornadoBooster>("Tornado", fox.transform.position + Aside);
            Engine.Step();
            tornado.tcInner.SendMessage("OnTriggerEnter", fox.collider);
            Assert.True(fox.CheckDebuffActive(PlayerCharacter.Status.SPINNING));
            tornado.SendMessage("OnTriggerExit", fox.collider);
            Engine.Run(30);
            Assert.False(fox.CheckDebuffActive(PlayerCharacter.Status.SPINNING));
            Assert.True(fox.rigidbody.velocity.y > 50f);

            GameObject hole = new GameObject("Black Hole");
            // Inactive while the portals are set, so its start-up sees them.
            hole.SetActive(false);
            BlackHoleController pair = hole.AddComponent<BlackHoleController>();
            pair.m_PortalA = Child<BlackHolePortal>(pair, "A");
            // Turned -90 about z, portal B's up is +x; the exit speed of 20 along it is the pair's
            // least force.
            pair.m_PortalB = Make<BlackHolePortal>("B", new Vector3(200f, 100f, 0f));
            pair.m_PortalB.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
            pair.m_PortalA.m_Parent = pair.m_PortalB.m_Parent = pair;
            hole.SetActive(true);
            // Falling at 5 before it enters; afterwards y is 0, so the fall is not kept.
            fox.rigidbody.velocity = new Vector3(0f, -5f, 0f);
            pair.m_PortalA.SendMessage("OnTriggerEnter", fox.collider);
            Assert.Equal(new Vector3(200f, 100f, 0f), fox.transform.position);
            pair.m_PortalA.SendMessage("OnTriggerExit", fox.collider);
            Assert.Equal(20f, fox.rigidbody.velocity.x, 2);
            Assert.Equal(0f, fox.rigidbody.velocity.y, 2);

            ParticleEmitter leaves = fox.GetComponentsInChildren<ParticleEmitter>().Single(e => e.name.StartsWith("LeafEmitter"));
            GameObject leaf = new GameObject("Leaves");
            // On the Leaf layer, which the fox's trigger takes as leaves.
            leaf.layer = Layer.Leaf;
            fox.SendMessage("OnTriggerEnter", leaf.AddComponent<BoxCollider>());
            Engine.Step();
            Assert.True(leaves.gameObject.activeInHierarchy && leaves.particleCount > 0);
            Assert.Empty(Engine.Errors);
        }
    }
}
