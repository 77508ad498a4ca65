/*
 * Defines the settings asset and the game for serving guests at a counter. Each seat waits, then
 * Arrive seats a random guest with a random dish and a patience time that shrinks over the shift.
 * Tick drains patience, and when it runs out the guest leaves and counts as lost. The dish buttons
 * call Serve, which hands the dish to a matching guest or charges a penalty. Leave is the single
 * path that empties a seat and starts its next wait.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// «Повар: принимать заказы» — вариант готовки: в окошке раздачи появляются гости,
    /// у каждого свой заказ и своё терпение: когда оно кончается, гость уходит. Подать можно любому
    /// заказу; за то, что никто не заказывал, — штраф.
    ///
    /// Содержит: <see cref="ChefServeData"/>.
    /// </summary>
    [CreateAssetMenu(menuName = "Милые бранятся/Работа/Повар: раздача", fileName = "Work_ChefServe")]
    public class ChefServeData : WorkGameData
    {
        /// <summary>
        /// Builds a ChefServeGame driven by this asset.
        /// </summary>
        public override WorkGame Create(RectTransform area, RunState run) => WorkGame.Spawn<ChefServeGame>(this, area, run);

        /// <summary>
        /// These strings are both the button labels and what guests order; Serve matches them by
        /// string equality.
        /// </summary>
        public List<string> dishes = new List<string> { "🍝", "🍔", "🍣", "🥗" };
        public List<string> guests = new List<string> { "🧑", "👩", "👨", "🧓", "👵" };
        [Range(1, 4)] public int seats = 3;
        public int pay = 2;
        [Tooltip("Штраф за блюдо, которое никто не заказывал")] public int wrongPenalty = 1;
        [Header("Терпение гостя, секунд (от начала к концу смены)")]
        public float patienceStart = 3.6f;
        public float patienceEnd = 2.2f;
    }

    public class ChefServeGame : WorkGame
    {
        /// <summary>
        /// A null dish means the seat is empty and wait counts down to Arrive; left and total are
        /// seconds of patience, with total kept for the bar ratio.
        /// </summary>
        private class Guest
        {
            public RectTransform root;
            public TextMeshProUGUI face, want;
            public ProgressBar patience;
            public string dish;
            public float left, total, wait;
        }

        private readonly List<Guest> guests = new List<Guest>();
        private int served, lost;

        private ChefServeData D => (ChefServeData)Data;
        public override string Summary => $"🍽️×{served}   😠×{lost}";

        protected override void Build()
        {
            // Seats are centered 440 apart: three seats sit at −440, 0 and 440.
            for (int i = 0; i < D.seats; i++)
                guests.Add(BuildGuest(i, (i - (D.seats - 1) / 2f) * 440f));
            for (int i = 0; i < D.dishes.Count; i++)
            {
                var dish = D.dishes[i];
                // One button per dish in a row below the guests, 300 apart: four dishes sit at
                // −450, −150, 150, 450. Each lambda captures that iteration's local dish.
                UIKit.Center(UIKit.Rt(UIKit.Btn(Area, $"Dish_{i}", dish, Theme.Panel, () => Serve(dish), 110)), (i - (D.dishes.Count - 1) / 2f) * 300f, -210f, 260f, 190f);
            }
        }

        private Guest BuildGuest(int index, float x)
        {
            // First arrivals are staggered at 0.2, 0.7 and 1.2 s.
            var guest = new Guest { wait = 0.2f + index * 0.5f };
            guest.root = UIKit.Center(UIKit.Panel(Area, $"Guest_{index}", Theme.PanelDark).rectTransform, x, 130f, 380f, 300f);
            guest.face = UIKit.Label(guest.root, "Face", "", 130);
            UIKit.Place(guest.face.rectTransform, 10f, 20f, 170f, 200f);
            var bubble = UIKit.Place(UIKit.Panel(guest.root, "Bubble", Theme.Panel).rectTransform, 180f, 30f, 180f, 180f);
            guest.want = UIKit.Label(bubble, "Want", "", 110);
            UIKit.Stretch(guest.want.rectTransform);
            guest.patience = ProgressBar.Create(guest.root, "Patience", Theme.Good, Theme.Background, 1f);
            UIKit.Place(UIKit.Rt(guest.patience), 20f, 240f, 340f, 36f);
            Show(guest);
            return guest;
        }

        private void Show(Guest g)
        {
            bool here = g.dish != null;
            // An empty seat hides the whole guest panel rather than blanking its parts.
            g.root.gameObject.SetActive(here);
            if (!here) return;
            g.want.text = g.dish;
            g.patience.Set(g.left, g.total);
        }

        protected override void Tick(float dt)
        {
            foreach (var guest in guests)
            {
                if (guest.dish == null)
                {
                    guest.wait -= dt;
                    if (guest.wait <= 0f) Arrive(guest);
                    continue;
                }
                guest.left -= dt;
                guest.patience.Set(guest.left, guest.total);
                // Running out of patience is not charged money; it only counts toward lost and
                // frees the seat.
                if (guest.left <= 0f) { lost++; Sfx.Play("guest_angry", 1f, 1f, 0.04f, 0.05f); Leave(guest, "😠 ушёл", Theme.Bad); }
            }
        }

        protected override void OnEnd()
        {
            foreach (var guest in guests) { guest.dish = null; Show(guest); }
        }

        private void Arrive(Guest g)
        {
            // t grows from 0 toward 1 as TimeLeft falls, shortening patience later in the shift.
            float t = 1f - TimeLeft / Data.duration;
            g.dish = D.dishes[Random.Range(0, D.dishes.Count)];
            g.face.text = D.guests[Random.Range(0, D.guests.Count)];
            // Example: start 3.6 and end 2.2 at t = 0.5 give 2.9 s, then ×0.9–1.15 gives
            // 2.61–3.335 s.
            g.total = g.left = Mathf.Lerp(D.patienceStart, D.patienceEnd, t) * Random.Range(0.9f, 1.15f);
            // The arrival sound plays only while Running.
            if (Running) Sfx.Play("popup", 0.4f, 1f, 0.1f, 0.2f);
            Show(g);
        }

        private void Leave(Guest g, string text, Color color)
        {
            FloatingText.Show(Area, g.root.anchoredPosition + new Vector2(0f, 80f), text, color, 44);
            g.dish = null;
            g.wait = Random.Range(0.3f, 0.7f);
            Show(g);
        }

        private void Serve(string dish)
        {
            if (!Running) return;
            // When several guests want the same dish, the one with the least patience left is
            // served, e.g. left 0.8 beats left 2.1.
            var guest = guests.Where(g => g.dish == dish).OrderBy(g => g.left).FirstOrDefault();
            // A dish nobody ordered costs wrongPenalty and changes no guest.
            if (guest == null)
            {
                Earn(-D.wrongPenalty);
                Sfx.Play("error", 1f, 1f, 0.04f, 0.05f);
                FloatingText.Show(Area, new Vector2(0f, -80f), $"{Names.Blocked} никто не заказывал  −{D.wrongPenalty}{Run.character.currencyIcon}", Theme.Bad, 40);
                return;
            }
            served++;
            Sfx.Play("serve_ok", 1f, 1f, 0.04f, 0.05f);
            Sfx.Play("coin", 0.45f, 1f, 0.04f, 0.05f);
            Earn(D.pay);
            Leave(guest, $"😋 +{D.pay}{Run.character.currencyIcon}", Theme.Good);
        }

        public override void DebugAutoPlay()
        {
            // Serves the first occupied seat its own order, so this never hits the penalty path.
            var guest = guests.FirstOrDefault(g => g.dish != null);
            if (guest != null) Serve(guest.dish);
        }
    }
}
