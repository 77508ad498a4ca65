/*
 * Plays each chef work game on its own canvas, through the current mouse and through button
 * clicks, advancing Engine frames and reading Earned, Summary, labels and whether parts are
 * active. Begin sets the duration to 60, builds the game from its data into a stretched area under
 * the canvas with the run, and starts the shift. The helpers find parts by object name, inactive
 * ones included, and FramesUntil steps up to 600 frames before asserting its condition. Each test
 * sets chances and penalties so that one outcome is certain, then checks pay, fines and the
 * summary line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static LoversQuarrel.Tests.Make;

namespace LoversQuarrel.Tests
{
    /// <summary>Each work game's scoring, played on a canvas of its own with the mouse or its buttons.</summary>
    public class WorkGameTests : Play
    {
        /// <summary>
        /// All pointer input in these tests goes through this device.
        /// </summary>
        static Mouse M => Mouse.current;

        static T Begin<T>(WorkGameData data, RunState run) where T : WorkGame
        {
            data.duration = 60;
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            // The game gets the run, so leftovers it stores show up in the run's item counts.
            var game = (T)data.Create(UIKit.Stretch(UIKit.NewRect("Area", canvas.transform)), run);
            game.StartShift();
            return game;
        }

        /// <summary>
        /// Includes inactive objects and returns null when no part has the name, which the cutting
        /// test uses to see that the product is gone.
        /// </summary>
        static RectTransform Part(Component root, string name) =>
            root.GetComponentsInChildren<RectTransform>(true).FirstOrDefault(r => r.name == name);

        static string Label(Component root, string name) =>
            root.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == name).text;

        static Vector2 Centre(RectTransform rt)
        {
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            // GetWorldCorners puts bottom-left at 0 and top-right at 2, so their average is the
            // centre in world space.
            return (c[0] + c[2]) * 0.5f;
        }

        static void FramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 600 && !done(); i++) Engine.Frame();
            // If 600 frames pass without the condition, this assertion fails the test.
            Assert.True(done());
        }

        /// <summary>Presses the mouse on the item's centre for one frame and lets go.</summary>
        static void Tap(RectTransform rt)
        {
            M.position.Set(Centre(rt));
            M.leftButton.Press();
            Engine.Frame();
            // The button stays down for exactly one frame.
            M.leftButton.Release();
        }

        [Fact]
        public void CuttingPaysForAFinishedCutAndFinesAHandOnTheBoard()
        {
            var carrot = Item("carrot");
            // No hand until handChance is raised later, and a finished cut always leaves a
            // leftover.
            var data = Asset<ChefWorkData>(d => { d.handChance = 0; d.leftoverChance = 1; d.handPenalty = 10; });
            data.products.Add(new Product { item = carrot, needsCleaning = true, cuts = 2, pay = 3 });
            var run = Run();
            var game = Begin<ChefWorkGame>(data, run);
            Engine.Frame(); // the first product comes at once
            var product = Part(game, "Product");
            Tap(product);
            Assert.Equal("●●", Label(product, "Pips")); // the first strike only washes it

            M.position.Set(Centre(product));
            M.leftButton.Press();
            Frames(2);
            M.leftButton.Release();
            Assert.Equal("●", Label(product, "Pips")); // held over one item: one strike
            Assert.Equal(0, game.Earned);

            Tap(product);
            // The carrot needs a wash and two cuts, three strikes in all, and pays 3 on the last.
            Assert.Equal(3, game.Earned);
            Assert.Equal(1, run.ItemCount(carrot)); // the leftover goes to the fridge
            Assert.Null(Part(game, "Product"));

            // The game keeps reading its data during the shift, so raising the chance now brings a
            // hand.
            data.handChance = 1;
            FramesUntil(() => Part(game, "Hand") != null);
            Tap(Part(game, "Hand"));
            Assert.Equal(0, game.Earned); // 3 − 10, floored at 0
            Assert.Equal("carrot×1   ✋×1", game.Summary);
        }

        [Fact]
        public void GrillPaysInTheGreenAndFinesABurn()
        {
            // One pan and no leftovers, so only pay and fines matter.
            var data = Asset<ChefGrillData>(d => { d.pans = 1; d.burnPenalty = 3; d.leftoverChance = 0; });
            data.foods.Add(new GrillFood { item = Item("meat"), pay = 5 });
            var game = Begin<ChefGrillGame>(data, Run());
            var pan = game.GetComponentsInChildren<Button>().Single(b => b.name == "Pan_0");
            RectTransform marker = Part(game, "Marker"), green = Part(game, "Green");
            bool Cooking() => marker.gameObject.activeSelf;

            // Waits until the marker reaches the left edge of the green zone.
            FramesUntil(() => Cooking() && marker.anchorMin.x >= green.anchorMin.x);
            pan.onClick.Invoke();
            Assert.Equal(5, game.Earned);
            Assert.False(Cooking());

            FramesUntil(Cooking);
            pan.onClick.Invoke(); // too early: the food is lost, nothing paid
            Assert.Equal(5, game.Earned);
            Assert.False(Cooking());

            FramesUntil(Cooking);
            FramesUntil(() => !Cooking()); // left on the fire, it burns
            // The burn takes 3 off the 5 earned: 5 − 3 = 2.
            Assert.Equal(2, game.Earned);
            Assert.Equal("👌×1   🔥×1", game.Summary);
        }

        [Fact]
        public void WashingPaysForADishScrubbedCleanWithTheButtonHeld()
        {
            var data = Asset<ChefWashData>(d => { d.slots = 1; d.dirtGrowth = 1; });
            data.dishes.Add(new DirtyDish { dirt = 100, pay = 4 });
            var game = Begin<ChefWashGame>(data, Run());
            var dish = Part(game, "Dish_0");
            FramesUntil(() => dish.gameObject.activeSelf);
            void Rub(Vector2 at, bool held)
            {
                M.position.Set(at);
                if (held) M.leftButton.Press(); else M.leftButton.Release();
                // 36 and 48 make a 3-4-5 triangle, a length of 60.
                M.delta.Set(new Vector2(36, 48)); // 60 px of travel
                Engine.Frame();
            }

            // With the button up, travel over the dish removes no dirt.
            Rub(Centre(dish), false);
            Assert.Equal("100/100", Label(dish, "Text"));
            Rub(Centre(dish), true);
            // One held rub removes 60 of the 100 dirt.
            Assert.Equal("40/100", Label(dish, "Text"));
            Rub(new Vector2(10, 10), true); // off the dish: nothing, and nothing lost
            Assert.Equal("40/100", Label(dish, "Text"));
            Assert.Equal(0, game.Earned);
            Rub(Centre(dish), true);
            // The second rub clears the last 40 and pays 4.
            Assert.Equal(4, game.Earned);
            Assert.False(dish.gameObject.activeSelf);
            Assert.Equal("✨×1", game.Summary);
        }

        [Fact]
        public void ServingPaysTheMostImpatientGuestAndFinesADishNobodyOrdered()
        {
            // Equal start and end patience give every guest the same fixed wait.
            var data = Asset<ChefServeData>(d => { d.seats = 2; d.pay = 3; d.wrongPenalty = 1; d.patienceStart = d.patienceEnd = 1; });
            data.dishes = new List<string> { "🍝", "🍔" };
            var game = Begin<ChefServeGame>(data, Run());
            RectTransform first = Part(game, "Guest_0"), second = Part(game, "Guest_1");
            void Serve(int dish) => game.GetComponentsInChildren<Button>().Single(b => b.name == "Dish_" + dish).onClick.Invoke();
            int Wants(RectTransform guest) => data.dishes.IndexOf(Label(guest, "Want"));

            FramesUntil(() => second.gameObject.activeSelf); // the first has waited half a second longer
            Serve(Wants(first));
            Assert.Equal(3, game.Earned);
            Assert.False(first.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);

            // With two dishes, 1 minus an index picks the other one.
            Serve(1 - Wants(second)); // nobody ordered the other dish
            // The wrong dish costs 1: 3 − 1 = 2.
            Assert.Equal(2, game.Earned);

            FramesUntil(() => !second.gameObject.activeSelf); // out of patience, he leaves unfined
            Assert.Equal(2, game.Earned);
            Assert.Equal("🍽️×1   😠×1", game.Summary);
        }
    }
}
