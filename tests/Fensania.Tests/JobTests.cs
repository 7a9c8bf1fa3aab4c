using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fensania.Tests
{
    // One short test a job of ../shared/DESIGN.md, run from the start as the program joins it.
    public class JobTests
    {
        [Fact]
        public void LaunchFadesInTheLogoFlashesTheLoadingTextAndLoadsTheMainMenu()
        {
            using GameRun run = new GameRun("Loader");
            Image logo = GameObject.Find("LanroRexLogo").GetComponent<Image>();
            run.Seconds(1);
            Assert.InRange(logo.color.a, 0.2f, 0.6f);
            run.Seconds(1);
            Assert.NotNull(GameObject.Find("GameLoadingText"));
            run.Seconds(1);
            Assert.Equal(GameMode.PreGame, run.State.Mode);
            Assert.True(GameObject.Find("MainMenuPanel").activeInHierarchy);
        }
    }
}
