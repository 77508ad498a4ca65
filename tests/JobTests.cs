/*
 * Drives the game through its screens as a player would, with one test for each job, using the
 * Play helpers such as StartGame, Click, Find, Text and Settle. ToWork walks from the menu to the
 * work screen with the chef and the city girl. Shift plays the work minigame to its finish using
 * its debug auto-play. Evening plays a quarrel until its end panel appears, always taking the
 * highest-scoring card. Most tests chain these helpers in that order, then set run fields directly
 * to reach a case quickly, and check the screen, the run and the errors counter.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace LoversQuarrel.Tests
{
    /// <summary>One short test a job of DESIGN.md, each from its start, as the player goes.</summary>
    public class JobTests : Play
    {
        /// <summary>
        /// Expression-bodied, so each access reads GameSession.Run again. After Engine.Reset or a
        /// new run it names the current run, not one captured earlier.
        /// </summary>
        static RunState Run => GameSession.Run;

        /// <summary>
        /// The shortest player path from a new game to the work screen: play, the chef as hero, the
        /// city girl, then past the meeting screen. Tests that need a shift, the kitchen or the
        /// shop start here.
        /// </summary>
        void ToWork()
        {
            StartGame();
            Click("Btn_Play");
            Click("Pick_chef");
            Click("Pick_city");
            Click("Btn_ToWork");
        }

        /// <summary>A shift played to its end with the game's own auto-play, then the result.</summary>
        static WorkGame Shift()
        {
            Click("Btn_StartWork");
            var work = Object.FindAnyObjectByType<WorkGame>();
            // There is no step limit: the loop runs until the minigame reports Finished, calling
            // its auto-play with ten frames between calls so its play can advance.
            while (!work.Finished)
            {
                work.DebugAutoPlay();
                Frames(10);
            }
            // Settle is called before returning, as after every screen change in these tests, so
            // callers query the screen in its settled state.
            Settle();
            return work;
        }

        /// <summary>Plays the evening as AutoPilot does, up to its end panel.</summary>
        static FightScreen Evening()
        {
            // The cast needs the current screen to be the fight; both callers click Btn_ToFight
            // first.
            var screen = (FightScreen)Screen;
            // Capped at 20000 frames, so a quarrel that never ends fails the later assertions
            // instead of looping forever. The loop stops as soon as Btn_FightDone exists.
            for (int i = 0; i < 20000 && Find("Btn_FightDone") == null; i++)
            {
                // A banner between turns is dismissed first. Only when none is up, the screen
                // accepts input and the hand is not empty is a card played: the one ranked highest
                // by Fight.Score.
                var next = Find("Btn_BannerNext");
                if (next != null) next.onClick.Invoke();
                else if (screen.CanPlay && screen.Fight.Hand.Count > 0)
                    screen.PlayCard(screen.Fight.Hand.OrderByDescending(screen.Fight.Score).First());
                // One engine frame per pass lets the screen advance before the next decision.
                Engine.Frame();
            }
            return screen;
        }

        [Fact]
        public void StartShowsTheMenuAndOffersTheTutorialUntilSkipped()
        {
            StartGame();
            Assert.IsType<MainMenuScreen>(Screen);
            foreach (var name in new[] { "Btn_Play", "Btn_Tutorial", "Btn_Settings", "Btn_Quit" }) Assert.NotNull(Find(name));
            Assert.Contains(Application.version, Text("Version"));
            // Skipping removes the tutorial's start button at once. The check after Engine.Reset
            // shows the choice outlives a restart, because the skip button is no longer offered.
            Click("Btn_SkipTutorial");
            Assert.Null(Find("Btn_StartTutorial"));

            Engine.Reset();
            StartGame();
            Assert.Null(Find("Btn_SkipTutorial"));
            // The menu's tutorial button starts a run flagged as tutorial and goes straight to the
            // fight screen.
            Click("Btn_Tutorial");
            Assert.True(Run.tutorial);
            Assert.IsType<FightScreen>(Screen);
            // The errors counter must stay at zero through the whole flow, as in most tests here.
            Assert.Equal(0, errors);
        }

        [Fact]
        public void TutorialGuidesAQuarrelToItsEnd()
        {
            StartGame();
            Click("Btn_StartTutorial");
            var screen = (FightScreen)Screen;
            // The same capped loop as Evening, but it ends when the tutorial's menu button appears
            // and keeps to the tutorial's limits. Btn_TutNext comes first, then the first pocket
            // item the tutorial allows and the fight can use, otherwise the best-scoring allowed
            // card.
            for (int i = 0; i < 20000 && Find("Btn_TutMenu") == null; i++)
            {
                var next = Find("Btn_TutNext");
                if (next != null) next.onClick.Invoke();
                else if (screen.CanPlay)
                {
                    var item = Run.pocket.FirstOrDefault(p => screen.TutorialAllowsItem(p) && screen.Fight.CanUse(p));
                    if (item != null) screen.UseItem(item);
                    else screen.PlayCard(screen.Fight.Hand.Where(screen.TutorialAllowsCard).OrderByDescending(screen.Fight.Score).First());
                }
                Engine.Frame();
            }
            Assert.Equal("🎓 Обучение пройдено!", Screen.transform.Find("End/Box/Title").GetComponent<TMP_Text>().text);
            // The quarrel must have run through every round, not ended early.
            Assert.Equal(screen.Fight.Rounds, screen.Fight.Round);
            // Finishing the tutorial stores 1 under FightScreen.TutorialSeenKey in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt(FightScreen.TutorialSeenKey));
            Click("Btn_TutPlay");
            Assert.IsType<CharacterSelectScreen>(Screen);
            Assert.Equal(0, errors);
        }

        [Fact]
        public void ChoosingTheHeroShowsUpcomingOnesGreyedAndGoesBack()
        {
            StartGame();
            Click("Btn_Play");
            Assert.NotNull(Find("Pick_chef"));
            // Upcoming heroes are images named with the Soon_ prefix. Exactly two exist and none
            // carries a Button, so they cannot be picked.
            var soon = Screen.GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("Soon_")).ToList();
            Assert.Equal(2, soon.Count);
            Assert.All(soon, s => Assert.Null(s.GetComponent<Button>()));
            Click("Btn_Back");
            Assert.IsType<MainMenuScreen>(Screen);
        }

        [Fact]
        public void ChoosingTheGirlStartsARunAndMeetsHer()
        {
            StartGame();
            Click("Btn_Play");
            Click("Pick_chef");
            Click("Pick_city");
            Assert.IsType<MeetScreen>(Screen);
            // The ids picked by the Pick_ buttons become the run's hero and girl.
            Assert.Equal("chef", Run.character.id);
            Assert.Equal("city", Run.girl.id);
            Assert.Equal("Знакомься: " + Run.girlName, Text("Header"));
            // The meeting screen shows the first dossier entry's title somewhere among its texts.
            Assert.Contains(Screen.GetComponentsInChildren<TMP_Text>(), t => t.text.Contains(Run.Dossier.First().title));
            Click("Btn_ToWork");
            Assert.IsType<WorkScreen>(Screen);
        }

        [Fact]
        public void EachWorkShiftPaysAndRatesItsDay()
        {
            ToWork();
            // Each of the hero's works is forced as today's job and the work screen is entered
            // again, so every minigame is played once in the same run.
            foreach (var data in Run.character.works)
            {
                Run.todayWork = data;
                Game.Instance.Go<WorkScreen>();
                Settle();
                // Money is read before the shift so the check below proves exactly Earned was
                // added: 40 before and 25 earned must give 65.
                int money = Run.money;
                var work = Shift();
                Assert.Same(data, work.Data);
                Assert.True(work.Earned > 0, data.title + " earned nothing");
                Assert.Equal(money + work.Earned, Run.money);
                // The day's stars come from the work data's own Stars rule applied to the earned
                // sum. The result panel shows three Star texts.
                Assert.Equal(data.Stars(work.Earned), Run.starsToday);
                Assert.Equal(3, Screen.GetComponentsInChildren<TMP_Text>().Count(t => t.name == "Star"));
                Assert.NotEmpty(Run.broughtToday);
                Assert.NotNull(Find("Btn_ToKitchen"));
            }
            Assert.Equal(0, errors);
        }

        [Fact]
        public void KitchenCooksProductsIntoAOneUseCard()
        {
            ToWork();
            Shift();
            // The chef shop's first recipe. Its ingredients are added to the run's items so
            // cooking does not depend on what the shift brought.
            var recipe = ((ChefShopData)Run.character.shop).recipes[0];
            foreach (var g in recipe.ingredients) Run.AddItem(g.item, g.count);
            // have counts what the shift brought plus the added amount, so after cooking the count
            // must be have minus the recipe's count for that ingredient.
            int deck = Run.deck.Count, have = Run.ItemCount(recipe.ingredients[0].item);
            Click("Btn_ToKitchen");
            Click("Cook_0");
            Assert.Equal(deck + 1, Run.deck.Count);
            var dish = Run.deck.Last();
            Assert.Equal(recipe.dish.id, dish.id);
            // The cooked card carries the dish's id but is flagged single-use.
            Assert.True(dish.singleUse);
            Assert.Equal(have - recipe.ingredients[0].count, Run.ItemCount(recipe.ingredients[0].item));
            Assert.Equal($"{Names.Deck} {Run.deck.Count}", Find("Btn_Deck").Caption().text);
        }

        [Fact]
        public void ShopSellsCardsAndPocketItemsWithinMoneyAndPocket()
        {
            ToWork();
            Shift();
            Click("Btn_ToKitchen");
            // Money is set high so price cannot block the pocket check. The pocket is filled to
            // one below its size, so a single purchase fills it.
            Run.money = 1000;
            int size = Run.balance.pocketSize;
            Run.pocket.AddRange(((ChefShopData)Run.character.shop).items.Take(size - 1));
            Click("Btn_ToShop");
            Assert.IsType<ShopScreen>(Screen);

            Click("BuyItem_0");
            // After one purchase the pocket label reads size/size, and each filled slot shows as
            // an Item_ button.
            Assert.Contains(Screen.GetComponentsInChildren<TMP_Text>(), t => t.text == $"👝 Карман · {size}/{size}");
            Assert.Equal(size, Screen.GetComponentsInChildren<Button>().Count(b => b.name.StartsWith("Item_")));
            // Offers already bought show ✔. Every other pocket offer must now show the full-pocket
            // label and be disabled.
            var unsold = Screen.GetComponentsInChildren<Button>().Where(b => b.name.StartsWith("BuyItem_") && b.Caption().text != "✔").ToList();
            Assert.NotEmpty(unsold);
            Assert.All(unsold, b => { Assert.Equal("Карман полон", b.Caption().text); Assert.False(b.IsInteractable()); });

            // The last of the money buys the first card: it is sold, and every dearer offer closes.
            int deck = Run.deck.Count;
            // The caption's second space-separated word is the card's price. Money is set to
            // exactly that, so the purchase leaves 0, as the Money text check confirms.
            Run.money = int.Parse(Find("Buy_0").Caption().text.Split(' ')[1]);
            Click("Buy_0");
            Assert.Equal(deck + 1, Run.deck.Count);
            Assert.Equal($"{Run.character.currencyIcon} 0", Text("Money"));
            Assert.Equal($"{Names.Deck} {deck + 1}", Find("Btn_Deck").Caption().text);
            Assert.Equal("✔", Find("Buy_0").Caption().text);
            // With no money left, every card offer, sold or not, is non-interactable.
            Assert.All(Screen.GetComponentsInChildren<Button>().Where(b => b.name.StartsWith("Buy_")), b => Assert.False(b.IsInteractable()));
            Click("Btn_ToFight");
            Assert.IsType<FightScreen>(Screen);
            Assert.Equal(0, errors);
        }

        [Fact]
        public void EveningQuarrelEndsInTheNextDay()
        {
            ToWork();
            Shift();
            Click("Btn_ToKitchen");
            Click("Btn_ToShop");
            // A null slot goes in first so the Shield item lands at pocket index 1, which is why
            // Item_1 is checked. The flow must still finish with no errors.
            Run.pocket.Add(null);
            Run.pocket.Add(((ChefShopData)Run.character.shop).items.First(p => p.kind == PocketKind.Shield));
            Click("Btn_ToFight");
            // Banners are clicked through, for at most 1000 frames, until the fight accepts input,
            // so the item button is checked in a playable state.
            for (int i = 0; i < 1000 && !((FightScreen)Screen).CanPlay; i++) { Find("Btn_BannerNext")?.onClick.Invoke(); Engine.Frame(); }
            Assert.True(Find("Item_1").interactable);
            var screen = Evening();
            Assert.True(screen.Fight.Over);
            Assert.Equal(screen.Fight.Rounds, screen.Fight.Round);
            // The quarrel ended without ending the run. Btn_FightDone then moves to day 2 and back
            // to work.
            Assert.False(Run.IsOver);
            Click("Btn_FightDone");
            Assert.Equal(2, Run.day);
            Assert.IsType<WorkScreen>(Screen);
            Assert.Equal(0, errors);
        }

        [Fact]
        public void RunEndsWhenSheLeavesAndStartsAgain()
        {
            ToWork();
            Shift();
            Click("Btn_ToKitchen");
            Click("Btn_ToShop");
            // Relation is dropped to 1 and any evening effect is cleared, and the test expects
            // this one quarrel to end the run.
            Run.relation = 1;
            Run.eveningEffect = null;
            Click("Btn_ToFight");
            Evening();
            Assert.True(Run.IsOver);
            Click("Btn_FightDone");
            Assert.IsType<GameOverScreen>(Screen);
            Assert.Equal(Run.girlName + " ушла 💔", Text("Header"));
            // The girl is kept to show that Btn_Again restarts with the same girl and the
            // balance's starting relation.
            var girl = Run.girl;
            Click("Btn_Again");
            Assert.IsType<WorkScreen>(Screen);
            Assert.Same(girl, Run.girl);
            Assert.Equal(Run.balance.startRelation, Run.relation);

            // Forcing won and entering the game-over screen again checks the other header and the
            // route back to hero selection.
            Run.won = true;
            Game.Instance.Go<GameOverScreen>();
            Settle();
            Assert.Equal("Вы вместе 💞", Text("Header"));
            Click("Btn_OtherHero");
            Assert.IsType<CharacterSelectScreen>(Screen);
        }

        [Fact]
        public void OverlaysShowTheDeckDossierSettingsAndTooltips()
        {
            ToWork();
            Shift();
            Click("Btn_ToKitchen");
            Click("Btn_Deck");
            // The deck overlay's header carries the card count formatted by Names.Cards.
            Assert.Contains(Screen.GetComponentsInChildren<TMP_Text>(), t => t.text == "Твоя колода · " + Names.Cards(Run.deck.Count));
            Click("Btn_CloseDeck");
            Assert.Null(Find("Btn_CloseDeck"));
            Click("Btn_Dossier");
            Assert.Contains(Screen.GetComponentsInChildren<TMP_Text>(), t => t.text == "Ты · " + Run.character.displayName);
            Click("Btn_CloseDossier");

            Click("Btn_Settings");
            // Setting the slider's value directly runs its handler: 0.25 shows as 25% in the
            // Percent text.
            Screen.GetComponentsInChildren<Slider>().First(s => s.name == "Slider_🎵 Музыка").value = 0.25f;
            Assert.Equal("25%", Screen.GetComponentsInChildren<TMP_Text>().First(t => t.name == "Percent").text);
            // Fullscreen must toggle from whatever state the test starts in.
            bool full = UnityEngine.Screen.fullScreen;
            Click("Btn_Fullscreen");
            Assert.Equal(!full, UnityEngine.Screen.fullScreen);
            Click("Btn_CloseSettings");
            // After Engine.Reset the music volume is still 0.25, so the setting outlives a
            // restart.
            Engine.Reset();
            Assert.Equal(0.25f, Settings.MusicVolume);

            StartGame();
            Click("Btn_Play");
            // Hovering is simulated by calling OnPointerEnter with no event data on the first
            // trigger on hero selection. The tooltip then appears under the game's Overlay.
            Screen.GetComponentsInChildren<TooltipTrigger>().First().OnPointerEnter(null);
            var tip = Game.Instance.Overlay.GetComponentInChildren<Tooltip>();
            Assert.Equal("Этот герой ещё в разработке", tip.GetComponentInChildren<TMP_Text>().text);
        }

        [Fact]
        public void MusicFollowsTheScreenAndMMutesItForGood()
        {
            StartGame();
            // The looping sources are the music tracks, and exactly one of them plays on the menu.
            var music = Game.Instance.GetComponentsInChildren<AudioSource>().Where(a => a.loop).ToList();
            var day = music.Single(a => a.isPlaying);
            Assert.Equal("music_day", day.clip.name);
            Click("Btn_Tutorial");
            // The tutorial switches to the other looping source. After 120 frames the day track
            // has stopped and the evening track sits at half the music volume, for example 0.5 ×
            // 0.8 = 0.4, compared to three decimals.
            var evening = music.Single(a => a != day);
            Assert.Equal("music_evening", evening.clip.name);
            Frames(120);
            Assert.False(day.isPlaying);
            Assert.Equal(0.5f * Settings.MusicVolume, evening.volume, 3);

            // Pressing M mutes the music, and after 120 frames the evening volume is 0.
            Keyboard.current.mKey.Press();
            Frames(120);
            Assert.Equal(0f, evening.volume);
            // Sound effects scale by SfxVolume: a click played at 0.6 with SfxVolume 0.5 must show
            // up as a one-shot at 0.3 on some source.
            Settings.SfxVolume = 0.5f;
            Sfx.Play("click", 0.6f, 1f, 0f, 0f);
            Assert.Contains(Game.Instance.GetComponentsInChildren<AudioSource>(), a => a.lastOneShot.clip != null && a.lastOneShot.clip.name == "click" && System.Math.Abs(a.lastOneShot.volume - 0.3f) < 1e-5f);
            // Quit followed by Reset must leave the mute flag stored as 1 in PlayerPrefs.
            Application.Quit();
            Engine.Reset();
            Assert.Equal(1, PlayerPrefs.GetInt("LoversQuarrel.MusicMuted"));
        }

        [Fact]
        public void AutoPilotPlaysTheTutorialAndARunAndExitsClean()
        {
            // Every log message is collected so the expected success line can be found afterwards.
            string log = "";
            Application.logMessageReceived += (m, s, t) => log += m + "\n";
            // The game object is built by hand with AutoPilot attached, then run for up to 200000
            // frames. Exit code 0 and a finished run, won or over, are required.
            new GameObject("Game").AddComponent<Game>().gameObject.AddComponent<AutoPilot>();
            Assert.Equal(0, Engine.RunUntilQuit(200000));
            Assert.Contains("AUTOTEST OK", log);
            Assert.True(Run.won || Run.IsOver);
        }

        [Fact]
        public void QuitEndsTheProgram()
        {
            StartGame();
            Click("Btn_Quit");
            // The quit button is checked through the engine's QuitRequested flag and an exit code
            // of 0.
            Assert.True(Engine.QuitRequested);
            Assert.Equal(0, Engine.ExitCode);
        }
    }
}
