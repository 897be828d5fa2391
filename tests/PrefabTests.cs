using System;
using UnityEngine;
using Xunit;

namespace LiftOff.Tests
{
    // The shipped prefabs (src/Assets/Resources) carry the children, references and clips their scripts reach.
    [Collection("Saved game")]
    public class PrefabTests
    {
        /// <summary>
        /// A fresh save for each test, and the base scene's sound mod manager made by hand, since
        /// no scene is loaded here.
        /// </summary>
        public PrefabTests()
        {
            GameReset.NewSave();
            new GameObject("Sound Mod Manager").AddComponent<SoundModManager>();
        }

        // The islands of the menus: LandSky's sky dome goes with the first island and shows world 1's sky over
        // world 1's hazard plane; turned to world 4, the hemispheres and the plane give way to its cloud sphere.
        [Fact]
        public void IslandMenuHangsTheSkyOfEachWorldOnItsIsland()
        {
            IslandDisplay display = IslandDisplay.Create();
            // Two frames so the display's start-up has placed the islands and the sky before they
            // are looked up.
            Engine.Run(2);

            LandSkyController sky = display.GetComponentInChildren<LandSkyController>();
            Assert.Equal("island_w1(Clone)", sky.HemisphereNode.transform.parent.name);
            Assert.Same(display.transform, sky.HazardPlaneNode.transform.parent);
            Assert.True(sky.m_tHemisphere.activeSelf);
            Assert.Equal("skybox01", sky.m_bHemisphere.renderer.sharedMaterial.name);
            Assert.Equal("hazard01", sky.m_HazardPlane.renderer.sharedMaterial.name);
            Assert.False(sky.m_S4Sphere.activeSelf);

            // No frame runs after this: setting StartingPage is expected to switch the sky at
            // once.
            display.StartingPage = LandSkyController.WORLD_4_INDEX;
            Assert.False(sky.m_tHemisphere.activeSelf);
            Assert.False(sky.m_HazardPlane.activeSelf);
            Assert.True(sky.m_S4Sphere.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        // The fox in a stage: its model plays every animation the fox has, carries the ice cube on its cube node,
        // and wears a hat from the shop: the hat's object shows with the hat's texture, the other accessories stay hidden.
        [Fact]
        public void FoxModelPlaysItsAnimationsAndWearsAShopHat()
        {
            GameStage stage = GameReset.BareStage();
            stage.main_camera = new GameObject("Main Camera").AddComponent<Camera>();
            PlayerCharacter fox = new GameObject("Fox").AddComponent<PlayerCharacter>();
            stage.pc = fox;
            // One frame so the fox's start-up builds its model before any animation is played.
            Engine.Step();

            // Every value of the enum, so an animation the model lacks fails here.
            foreach (PlayerCharacter.Animations anim in Enum.GetValues(typeof(PlayerCharacter.Animations)))
            {
                fox.PlayAnimation(anim, true);
                Assert.True(fox.FoxModel.animation.isPlaying);
            }
            // Find returns null if any node on this path is renamed or moved.
            Assert.NotNull(fox.FoxModel.transform.Find("guyFox_master:root2/guyFox_master:spineLow/guyFox_master:spineMid/guyFox_master:fox_cubeNode/iceCube(Clone)"));

            Assert.True(fox.ApplyAccessory(ConsumableData.Create(0, "acc_party_hat", "acc_head_party_hat", 2), 0, LiftOff.Shop.AccMode.PERMANENT));
            Transform hat = fox.Accessories["guyFox_master:acc_party_hat"];
            Assert.True(hat.gameObject.activeSelf);
            Assert.Equal("acc_head_party_hat", hat.renderer.material.mainTexture.name);
            Assert.False(fox.Accessories["guyFox_master:acc_top_hat"].gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        // A flower with rockets at its top and bottom takes the up-down model and flashes its shooter petals:
        // each petal and its _OFF twin take turns every quarter second.
        [Fact]
        public void UpDownFlowerFlashesItsShooterPetals()
        {
            GameReset.BareStage();
            GameObject flowerObject = new GameObject("Flower");
            // Inactive while both rockets are set, so the flower's start-up, run on
            // SetActive(true), already sees them and picks the up-down model.
            flowerObject.SetActive(false);
            BasicTarget flower = flowerObject.AddComponent<BasicTarget>();
            flower.TopRocket = new GameObject("Top").AddComponent<BasicRocket>();
            flower.BottomRocket = new GameObject("Bottom").AddComponent<BasicRocket>();
            flowerObject.SetActive(true);
            Engine.Step();

            Transform petals = flower.transform.Find("flower_upDn(Clone)/topPetals");
            GameObject on = petals.Find("flowerDirectional_petal_shooter12").gameObject;
            GameObject off = petals.Find("flowerDirectional_petal_shooter15_OFF").gameObject;
            // Whatever state the petal starts in, its _OFF twin is in the other.
            bool wasOn = on.activeSelf;
            Assert.NotEqual(wasOn, off.activeSelf);
            // Ten frames at 30 a second is a third of a second: past one quarter-second turn,
            // short of the second at fifteen frames.
            Engine.Run(10);
            Assert.NotEqual(wasOn, on.activeSelf);
            Assert.NotEqual(on.activeSelf, off.activeSelf);
            Assert.Empty(Engine.Errors);
        }
    }
}
