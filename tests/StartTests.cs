/*
 * Boots the game, advances engine time, and checks that the first scene creates the persistent
 * managers with 10 lives and 20 coins, asks for the map, and reveals the play button.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstSceneWakesThePersistentObjectsAndLoadsTheMap()
        {
            bool mapAsked = false;
            // ProgMap is registered with a loader that only sets mapAsked, so the test can see
            // whether the first scene requested the map.
            Boot.Start("FirstScene", () => Engine.RegisterScene("ProgMap", () => mapAsked = true));

            Assert.NotNull(GameManager.Instance);
            Assert.NotNull(SoundManager.Instance);
            Assert.NotNull(AdsManager.Instance);
            Assert.NotNull(Purchaser.Instance);
            Assert.NotNull(ProfileManager.Instance);
            Assert.Equal(10, GameManager.Instance.GetLives());
            Assert.Equal(20, GameManager.Instance.GetCoin());

            FirstScene first = Object.FindObjectOfType<FirstScene>();
            // The play button stays hidden until engine time has passed.
            Assert.False(first.m_PlayButton.activeSelf);
            // After three seconds the map has been requested, the play button is shown and the
            // loading bar is hidden.
            Engine.Run(3f);
            Assert.True(mapAsked);
            Assert.True(first.m_PlayButton.activeSelf);
            Assert.False(first.m_LoadingBar.gameObject.activeSelf);
        }

        // A tap presses only a button on the screen: the store's purchase callback has none.
        [Fact]
        public void ATapOnAHandlerThatNoButtonCallsGrantsNothing()
        {
            Boot.Start();
            Engine.Run(3f);
            StringWriter output = new StringWriter();
            new Player.Commands(output).Execute("tap Purchaser.OnBuySuccessfull pack5");

            Assert.StartsWith("cannot tap", output.ToString());
            // Coins remain at the starting 20, so the purchase handler granted nothing.
            Assert.Equal(20, GameManager.Instance.GetCoin());
        }
    }
}
