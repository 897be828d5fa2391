using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace LiftOff.Tests
{
    // The shipped prefabs (src/Assets/Resources) carry the children, references and clips their scripts reach.
    [Collection("Saved game")]
    public class PrefabTests : IDisposable
    {
        readonly string m_Save;

        public PrefabTests()
        {
            m_Save = GameReset.NewSave();
            new GameObject("Sound Mod Manager").AddComponent<SoundModManager>();
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(m_Save)) Directory.Delete(m_Save, true);
        }

        // The islands of the menus: LandSky's sky dome goes with the first island and shows world 1's sky over
        // world 1's hazard plane; turned to world 4, the hemispheres and the plane give way to its cloud sphere.
        [Fact]
        public void IslandMenuHangsTheSkyOfEachWorldOnItsIsland()
        {
            IslandDisplay display = IslandDisplay.Create();
            Engine.Run(2);

            LandSkyController sky = display.GetComponentInChildren<LandSkyController>();
            Assert.Equal("island_w1(Clone)", sky.HemisphereNode.transform.parent.name);
            Assert.Same(display.transform, sky.HazardPlaneNode.transform.parent);
            Assert.True(sky.m_tHemisphere.activeSelf);
            Assert.Equal("skybox01", sky.m_bHemisphere.renderer.sharedMaterial.name);
            Assert.Equal("hazard01", sky.m_HazardPlane.renderer.sharedMaterial.name);
            Assert.False(sky.m_S4Sphere.activeSelf);

            display.StartingPage = LandSkyController.WORLD_4_INDEX;
            Assert.False(sky.m_tHemisphere.activeSelf);
            Assert.False(sky.m_HazardPlane.activeSelf);
            Assert.True(sky.m_S4Sphere.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        // A flower with rockets at its top and bottom takes the up-down model and flashes its shooter petals:
        // each petal and its _OFF twin take turns every quarter second.
        [Fact]
        public void UpDownFlowerFlashesItsShooterPetals()
        {
            GameObject stageObject = new GameObject("Stage");
            stageObject.SetActive(false);
            GameManager.instance.current_stage = stageObject.AddComponent<GameStage>();
            GameObject flowerObject = new GameObject("Flower");
            flowerObject.SetActive(false);
            BasicTarget flower = flowerObject.AddComponent<BasicTarget>();
            flower.TopRocket = new GameObject("Top").AddComponent<BasicRocket>();
            flower.BottomRocket = new GameObject("Bottom").AddComponent<BasicRocket>();
            flowerObject.SetActive(true);
            Engine.Step();

            Transform petals = flower.transform.Find("flower_upDn(Clone)/topPetals");
            GameObject on = petals.Find("flowerDirectional_petal_shooter12").gameObject;
            GameObject off = petals.Find("flowerDirectional_petal_shooter15_OFF").gameObject;
            bool wasOn = on.activeSelf;
            Assert.NotEqual(wasOn, off.activeSelf);
            Engine.Run(10);
            Assert.NotEqual(wasOn, on.activeSelf);
            Assert.NotEqual(on.activeSelf, off.activeSelf);
            Assert.Empty(Engine.Errors);
        }
    }
}
