using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LoversQuarrel.Tests
{
    public class StartTests : Play
    {
        [Fact]
        public void StartsToTheMainMenu()
        {
            StartGame();
            Assert.IsType<MainMenuScreen>(Screen);
            foreach (var name in new[] { "Btn_Play", "Btn_Tutorial", "Btn_Settings", "Btn_Quit" }) Assert.NotNull(Find(name));
            Assert.Equal(0, errors);
        }
    }
}
