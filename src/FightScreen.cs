/*
 * Runs the evening quarrel screen. Build lays out the figures, relation bar, dossier, hand strip,
 * pocket and buttons, then starts the Flow coroutine. Flow asks Fight for her turns until
 * Fight.Over and, on each turn, shows an optional event banner, throws her line onto the table
 * pile, opens the hand and waits until PlayCard stores a result in played, either from a click or
 * from a random card when the timer runs out; ShowPlay then animates the outcome. CanPlay,
 * bannerOpen and played are the shared state that gate the hand, the pocket and the rethink
 * button. When Run.tutorial is set, coaching coroutines run inside Flow and the tut* fields limit
 * what may be used; ShowEnd builds the closing panel that routes to the next screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// The evening quarrel: her lines in, your cards out.
    /// </summary>
    public class FightScreen : GameScreen
    {
        public override string MusicTrack => "music_evening";

        /// <summary>
        /// Created in Build, so it is null until Build has run.
        /// </summary>
        public Fight Fight { get; private set; }

        /// <summary>
        /// True only while Flow waits for the player's card. PlayCard, Rethink and the rethink
        /// button's state all read it, and UseItem uses it to choose whether the rebuilt hand is
        /// clickable.
        /// </summary>
        public bool CanPlay { get; private set; }

        // ----- tutorial ------------------------------------------------------

        public const string TutorialSeenKey = "LoversQuarrel.TutorialSeen";

        /// <summary>
        /// Width of every coaching card anchored at Coach.
        /// </summary>
        const float CoachW = 540f;
        /// <summary>
        /// In Show, an anchor whose y is at or above this value is treated as the panel's top edge
        /// rather than its centre, so tall cards hang down from it instead of running off the top.
        /// </summary>
        const float CoachTop = 400f;

        /// <summary>How many coaching cards have been shown in this quarrel.</summary>
        public int TutorialStep { get; private set; }

        /// <summary>May this card be played right now?</summary>
        public bool TutorialAllowsCard(CardData card) => !Run.tutorial
            || (tutCardsOpen && (tutCard == null || card == tutCard));

        /// <summary>May this pocket item be used right now?</summary>
        public bool TutorialAllowsItem(PocketItemData item) => !Run.tutorial
            || (item != null && item == tutItem);

        /// <summary>May the rethink button be pressed right now?</summary>
        bool TutorialAllowsRethink => !Run.tutorial || tutRethink;

        /// <summary>Dims a card on screen, so it is clear only one is ready.</summary>
        bool TutorialDims(CardData card) => Run.tutorial && tutCard != null && card != tutCard;

        /// <summary>
        /// Four modal cards, each waiting for the next button. Flow runs this once, before the
        /// evening effect and her first line, so nothing in the fight moves while it plays.
        /// </summary>
        IEnumerator TutorialIntro()
        {
            // No target rect is given, so Show shades the whole screen with no hole.
            yield return Info("🎓 <b>Обучение.</b> Это вечерняя ссора — главная часть игры. Она ругается, ты отвечаешь картами. Покажу всё по порядку.",
                new Vector2(0f, 160f), 760f);
            yield return Info(Names.Relation + " Это шкала <b>Отношений</b>. Её реплики отнимают, твои карты добавляют. Упадёт до нуля — она уйдёт.",
                Coach, CoachW, R(UIKit.Rt(bar)));
            yield return Info("📋 Её <b>досье</b>: что ей нравится и что бесит. Карта ей по вкусу — ещё +5. Не по вкусу — не сработает совсем.",
                Coach, CoachW, R(dossier));
            yield return Info("😎 А это ты, <b>Повар</b>. Карты Еды " + Names.Icon(Suit.Food) + " у тебя на 5 сильнее.",
                new Vector2(170f, CoachTop), CoachW, R(mine));
        }

        /// <summary>
        /// tutRoot exists only when Build saw Run.tutorial; Show returns at once without it, so
        /// coaching calls do nothing outside the tutorial. coach holds the card now shown and is
        /// destroyed by TutorialClear.
        /// </summary>
        RectTransform tutRoot, coach;
        /// <summary>
        /// With tutCardsOpen set, a null tutCard means any card may be played and a non-null one
        /// means only that card.
        /// </summary>
        CardData tutCard;
        /// <summary>
        /// tutNext is set by the next button of a modal card and polled by Info.
        /// </summary>
        bool tutCardsOpen, tutRethink, tutNext;
        PocketItemData tutItem;

        /// <summary>
        /// Called by Flow after the hand is open and CanPlay is set, but before the turn timer
        /// starts, so the modal cards here do not use up the clock. Rounds 1 to 4 end with Act,
        /// which returns at once and leaves a non-modal card up; Flow's own wait loop then waits
        /// for the click.
        /// </summary>
        IEnumerator TutorialMyTurn(int round)
        {
            switch (round)
            {
                // If the named card is not in the hand, Act opens the whole hand so the turn
                // cannot get stuck.
                case 1:
                    yield return Info("Она бросила на стол реплику: <color=#D63A4F>−10</color> к Отношениям. Цвет карты — чего она хочет. Сейчас — "
                        + Names.Icon(Suit.Apology) + " <b>" + Names.Title(Suit.Apology) + "</b>.",
                        Coach, CoachW, TableRect(), R(herRow));
                    yield return Info("Внизу — твоя рука. Карта той масти, что она хочет, работает в полную силу (она в золотой рамке). Любая другая — вполовину.",
                        Coach, CoachW, HandRect());
                    yield return Act("👆 Сыграй «Прости меня» — просто нажми на карту.", "apology_sorry");
                    break;

                case 2:
                    yield return Info("Теперь она хочет " + Names.Icon(Suit.Food) + " <b>Еду</b>. А видишь «" + Names.Big
                        + "×2» под ней? Её следующая реплика ударит вдвойне.",
                        Coach, CoachW, R(herRow));
                    yield return Act("👆 Сыграй «Борщ»: это Еда, ты повар, а ещё она любит домашнее — смотри досье. Выйдет много!", "dish_borscht");
                    break;

                case 3:
                    yield return Info("Ух, двойной удар! На такие случаи есть особые карты.",
                        Coach, CoachW, R(UIKit.Rt(bar)));
                    yield return Act("👆 «А сама-то!» " + Names.Icon(CardAction.Reverse)
                        + " возвращает ей последний удар. Сыграй — и вернёшь всё, что потерял.", "sp_reverse");
                    break;

                case 4:
                    yield return Info("Она припомнила старые косяки — в руке появились плохие карты. Они только отнимают Отношения.",
                        Coach, CoachW, HandRect());
                    yield return Info("Для этого есть 👝 <b>Карман</b>: вещи из магазина. Применяются в любой момент и хода не тратят.",
                        Coach, CoachW, R(UIKit.Rt(pocket)));
                    // Each UseStep waits until its item leaves the pocket. If the item is missing
                    // or Fight will not accept it, the step is skipped.
                    yield return UseStep(PocketKind.Cleanse, "👆 Нажми 🧹 <b>Веник</b> — он выметет плохие карты.");
                    yield return UseStep(PocketKind.DoubleCard, "👆 Теперь 🕯\uFE0F <b>Свечи</b>: твоя следующая карта сработает ×2.");
                    yield return Act("👆 Она хочет " + Names.Icon(Suit.Care) + " Заботу. Сыграй «Обнять» — со свечами выйдет вдвое.", "care_hug");
                    break;

                case 5:
                    yield return Info(Names.Timer + " <b>Вопрос ребром!</b> На такие реплики мало времени. Не успеешь — сыграется случайная карта.",
                        Coach, CoachW, TableRect());
                    yield return Info("Если рука совсем не нравится — " + Names.Rethink + " «Подумать» меняет все карты. Один раз за ссору.",
                        Coach, CoachW, R(UIKit.Rt(rethinkButton)));
                    // Round 5 opens the whole hand and the rethink button and shows a non-modal
                    // card. Because nothing here waits, a timed line's clock starts at once.
                    TutorialLock(cardsOpen: true, rethink: true);
                    Show("👆 Теперь сам! Она хочет " + Names.Icon(Suit.Gift) + " Подарок. Время пошло!", Coach, CoachW, false);
                    break;

                // Any other round gets free play with no coaching card.
                default:
                    TutorialLock(cardsOpen: true, rethink: true);
                    break;
            }
        }

        /// <summary>
        /// Flow runs this only after a card was played and the fight is still on. It reads
        /// Fight.Round after the play, and only rounds 1 and 2 have a follow-up card.
        /// </summary>
        IEnumerator TutorialAfterPlay(int round)
        {
            if (round == 1)
                yield return Info("В тему! Сыгранная карта уходит, а из колоды приходит новая. Колода — слева внизу.",
                    Coach, CoachW, R(UIKit.Rt(deckButton)));
            else if (round == 2)
                yield return Info("Вкусно! Но запомни: одну и ту же масть два хода подряд — ей <b>надоест</b>, будет вполовину. Чередуй.",
                    Coach, CoachW, R(herRow));
        }

        /// <summary>
        /// ShowEnd calls this in place of its own panel whether the quarrel was won or lost. The
        /// flag is written and then flushed with Save so it survives a quit.
        /// </summary>
        void TutorialEnd()
        {
            PlayerPrefs.SetInt(TutorialSeenKey, 1);
            PlayerPrefs.Save();
            TutorialClear();
            Sfx.Play("victory");
            her.Set("calm", "happy");
            me.Set("hug", "caring");

            var end = UIKit.Img(Root, "End", Theme.Dim, null, true);
            UIKit.Stretch(end.rectTransform);
            float pad = 24f;
            // An 880×540 panel centred just above the middle, on a dim image that fills the
            // screen.
            var panel = UIKit.Center(UIKit.Sheet(end.transform, "Box", false).rectTransform, 0f, 40f, 880f, 540f);
            UIKit.Place(UIKit.Label(panel, "Title", "🎓 Обучение пройдено!", 56f, Theme.Good, TextAlignmentOptions.Center, FontStyles.Bold).rectTransform,
                pad, pad + 10f, 880f - pad * 2, 80f);
            // The body height works out to 410 − 48 − 96 = 266.
            UIKit.Place(UIKit.Label(panel, "Body",
                "В игре таких ссор пять — по одной в день.\nДнём: 💼 работа → 🍳 кухня → 🛒 магазин.\nВечером — ссора. Не дай " + Names.Relation + " Отношениям погаснуть!",
                36f, Theme.Text, TextAlignmentOptions.Center, FontStyles.Normal).rectTransform,
                pad, 130f, 880f - pad * 2, 410f - pad * 2 - 96f);

            // The two buttons span 300 + 24 + 380 = 704. Starting at 88 leaves 880 − 88 − 704 = 88
            // on the right, so the pair is centred.
            float buttonX = 88f;
            // 540 − 24 − 96 = 420: the panel height less the pad and the button height, which puts
            // the buttons one pad above the bottom edge.
            float buttonY = 540f - pad - 96f;
            UIKit.Place(UIKit.Rt(UIKit.Btn(panel, "Btn_TutMenu", "В меню",
                Theme.PanelDark, () => Go<MainMenuScreen>(), 34f)),
                buttonX, buttonY, 300f, 96f);
            UIKit.Place(UIKit.Rt(UIKit.Btn(panel, "Btn_TutPlay", "Играть →", Theme.Accent,
                () => Go<CharacterSelectScreen>(), 36f)),
                buttonX + 300f + 24f, buttonY, 380f, 96f);
        }

        /// <summary>Shows a card of coaching and waits for the next button.</summary>
        IEnumerator Info(string text, Vector2 at, float w, params Rect[] targets)
        {
            // Called with no arguments, it closes every card, item and the rethink button while
            // the modal card is up.
            TutorialLock();
            Show(text, at, w, true, targets);
            // Reset after Show and before polling, so only a press on this card's own button ends
            // the wait.
            tutNext = false;
            while (!tutNext) yield return null;
            // Removes the card once it has been confirmed.
            TutorialClear();
        }

        /// <summary>Shows a card of coaching and opens only that card of the hand.</summary>
        IEnumerator Act(string text, string cardId)
        {
            // Takes the first card in the hand whose id matches.
            var card = Fight.Hand.FirstOrDefault(c => c.id == cardId);
            // The scripted card is not in the hand, so the whole hand is opened instead.
            if (card == null)
            {
                TutorialLock(cardsOpen: true);
                yield break;
            }

            // Rebuilds the hand so only this card is clickable and the rest are dimmed. The view
            // is looked up afterwards so the frame can be drawn around it.
            TutorialLock(card);
            var button = handRoot.GetComponentsInChildren<HandCard>().FirstOrDefault(h => h.Card == card);
            // Without a matching view the card is shown with no highlight frame.
            if (button != null)
                Show(text, Coach, CoachW, false, R((RectTransform)button.transform));
            else
                Show(text, Coach, CoachW, false);
        }

        /// <summary>Shows a card of coaching and waits for a pocket item to be used.</summary>
        IEnumerator UseStep(PocketKind kind, string text)
        {
            // Takes the first pocket item of the requested kind.
            var item = Run.pocket.FirstOrDefault(p => p.kind == kind);
            // A missing or refused item skips the step, and the lesson moves on.
            if (item == null || !Fight.CanUse(item)) yield break;

            TutorialLock(item: item);
            // Pocket tiles are looked up by their Item_<index> name. If no tile is found, the
            // frame goes around the whole pocket bar.
            var tile = pocket.transform.Find($"Item_{Run.pocket.IndexOf(item)}") as RectTransform;

            Show(text, Coach, CoachW, false, R(tile != null ? tile : UIKit.Rt(pocket)));
            while (Run.pocket.Contains(item) && !Fight.Over) yield return null;
            TutorialClear();
        }

        /// <summary>
        /// Sets the tutorial limits that TutorialAllowsCard, TutorialAllowsItem,
        /// TutorialAllowsRethink and TutorialDims read.
        /// </summary>
        void TutorialLock(CardData card = null, bool cardsOpen = false, PocketItemData item = null, bool rethink = false)
        {
            tutCard = card;
            // Naming a single card also opens the hand.
            tutCardsOpen = cardsOpen || card != null;
            tutItem = item;
            tutRethink = rethink;
            // The hand is rebuilt only during the player's turn, so that the new limits reach the
            // click handlers and the dimming. At other times the hand stays non-interactive
            // anyway.
            if (CanPlay) BuildHand(interactive: true, slideIn: false);
            // Updates the rethink button and the pocket tiles so they match the new limits.
            RefreshButtons();
        }

        void TutorialClear()
        {
            if (coach != null) Destroy(coach.gameObject);
            coach = null;
        }

        void Show(string text, Vector2 at, float w, bool modal, params Rect[] targets)
        {
            // Outside the tutorial there is no overlay root, so nothing is shown.
            if (tutRoot == null) return;
            // Only one coaching card is up at a time.
            TutorialClear();
            // Counts every card shown, modal or not.
            TutorialStep++;
            // Draws the overlay above every sibling under Root, including anything added after
            // Build.
            tutRoot.SetAsLastSibling();
            coach = UIKit.Stretch(UIKit.NewRect("Coach", tutRoot));

            // All targets are merged into one rect. With no targets the value stays null: a modal
            // card then shades everything and no frame is drawn.
            Rect? highlight = null;
            foreach (var t in targets) highlight = Union(highlight, t);

            // Only modal cards shade the screen. Non-modal cards leave the game clickable so the
            // player can act on them.
            if (modal) Shade(highlight);
            if (highlight.HasValue) Frame(highlight.Value);

            var margin = 24f;
            var panel = UIKit.Sheet(coach, "Panel", modal).rectTransform;
            var label = UIKit.Label(panel, "Text", text, 30f, Theme.Text, TextAlignmentOptions.Left, FontStyles.Normal);
            // Measures the wrapped text at the inner width with an effectively unlimited height,
            // rounds up and adds 4 units of slack.
            var textHeight = Mathf.Ceil(label.GetPreferredValues(text, w - margin * 2, 10000f).y) + 4f;
            // For a measured text height of 100, a modal card is 24 + 100 + 24 + 70 + 24 = 242
            // high and a non-modal one is 148 high.
            var height = margin + textHeight + margin + (modal ? 70f + margin : 0);

            // Coach sits at y 400, so its cards are moved down by half their height. The intro's
            // first card, at y 160, is centred as given.
            var y = at.y >= CoachTop ? at.y - height / 2 : at.y;
            UIKit.Center(panel, at.x, y, w, height);
            UIKit.Place(label.rectTransform, margin, margin, w - margin * 2, textHeight);
            // The next button sits in the lower-right corner. For w 540 its x is 540 − 24 − 260 =
            // 256.
            if (modal)
                UIKit.Place(UIKit.Rt(UIKit.Btn(panel, "Btn_TutNext", "Понятно →", Theme.Accent,
                    () => tutNext = true, 30f)),
                    w - margin - 260f, height - margin - 70f,
                    260f, 70f);

            Sfx.Play("popup", 0.6f);
            // Plays a short scale pulse on the new panel.
            StartCoroutine(Bump(panel));
        }

        /// <summary>Dims everything except one hole; clicks on the dim are eaten.</summary>
        void Shade(Rect? hole)
        {
            // Dark violet at 82% opacity.
            var color = new Color(0.08f, 0.04f, 0.1f, 0.82f);
            void Piece(float x0, float y0, float x1, float y1) =>
                UIKit.Center(UIKit.Img(coach, "Shade", color, null, true).rectTransform,
                    (x0 + x1) / 2, (y0 + y1) / 2, x1 - x0, y1 - y0);

            // With no hole, a single 8000-unit square covers everything.
            if (!hole.HasValue) { Piece(-4000, -4000, 4000, 4000); return; }
            var h = hole.Value;
            // The left and right strips span the full height. The two middle pieces fill only the
            // column above and below the hole. For a hole from (−100, −50) to (100, 50), the top
            // piece covers x −100..100 and y 50..4000, and together the four pieces leave only the
            // hole clear.
            Piece(-4000, -4000, h.xMin, 4000);
            Piece(h.xMax, -4000, 4000, 4000);
            Piece(h.xMin, h.yMax, h.xMax, 4000);
            Piece(h.xMin, -4000, h.xMax, h.yMin);
        }

        /// <summary>A ring around the region being explained. It never blocks clicks.</summary>
        void Frame(Rect r)
        {
            // A holder sized and centred on the target, with the four edges as its children.
            var root = UIKit.Center(UIKit.NewRect("Frame", coach), r.center.x, r.center.y, r.width, r.height);
            void Edge(float x, float y, float w, float h) =>
                UIKit.Center(UIKit.Img(root, "Edge", Theme.Energy, null, false).rectTransform, x, y, w, h);

            // Clicks go through the ring to the element it highlights. The CanvasGroup is added
            // before Blink because Blink's Awake reads it, and Awake runs inside AddComponent.
            root.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            root.gameObject.AddComponent<Blink>();
            // Each edge is 6 thick and centred 3 inside the border, so its outer side lies on the
            // rect's edge.
            Edge(0, r.height / 2 - 3f, r.width, 6f);
            Edge(0, -r.height / 2 + 3f, r.width, 6f);
            Edge(-r.width / 2 + 3f, 0, 6f, r.height);
            Edge(r.width / 2 - 3f, 0, 6f, r.height);
        }

        /// <summary>Pulses the alpha of the frame it sits on.</summary>
        class Blink : MonoBehaviour
        {
            CanvasGroup group;
            void Awake() => group = GetComponent<CanvasGroup>();
            /// <summary>
            /// Alpha moves between 0.55 and 1.0, repeating about every 1.05 s (π/3). Unscaled time
            /// keeps it pulsing even when the game's time scale is zero.
            /// </summary>
            void Update() => group.alpha =
                0.55f + 0.45f * Mathf.Abs(Mathf.Sin(Time.unscaledTime * 3f));
        }

        /// <summary>Fixture rect in the tutorial overlay's own space.</summary>
        Rect R(RectTransform t, float margin = 12f)
        {
            // GetWorldCorners gives bottom-left at index 0 and top-right at index 2, so these two
            // points bound the rect.
            var corners = new Vector3[4];
            t.GetWorldCorners(corners);
            // Converted into the overlay's local space, the rect can be compared with Coach and
            // the other positions used by Show.
            Vector2 min = tutRoot.InverseTransformPoint(corners[0]);
            Vector2 max = tutRoot.InverseTransformPoint(corners[2]);
            // Grows the rect by margin on every side. With the default of 12, a 100×50 element
            // gives a 124×74 highlight.
            return Rect.MinMaxRect(min.x - margin, min.y - margin, max.x + margin, max.y + margin);
        }

        Rect TableRect()
        {
            // The pile's card size at the table's 0.9 scale, padded by 40, centred on TablePos.
            float w = CardView.Width * PileScale + 40f;
            float h = CardView.Height * PileScale + 40f;
            return new Rect(TablePos.x - w / 2, TablePos.y - h / 2, w, h);
        }

        Rect HandRect()
        {
            Rect? rect = null;
            // Union of every card view in the hand strip.
            foreach (Transform child in handRoot) rect = Union(rect, R((RectTransform)child));
            // With an empty hand, the fallback covers the strip from HandLeft to HandRight: x from
            // −650, width 1175, y from −525, height 360.
            return rect ?? new Rect(HandLeft, -525f, HandRight - HandLeft, 360f);
        }

        /// <summary>
        /// A null accumulator takes b as it is, so a fold can start from null.
        /// </summary>
        static Rect Union(Rect? a, Rect b) => a == null ? b : Rect.MinMaxRect(
            Mathf.Min(a.Value.xMin, b.xMin), Mathf.Min(a.Value.yMin, b.yMin),
            Mathf.Max(a.Value.xMax, b.xMax), Mathf.Max(a.Value.yMax, b.yMax));

        /// <summary>
        /// Vertical position and scale of every hand card.
        /// </summary>
        const float HandY = -345f, HandScale = 1f;
        /// <summary>
        /// Default anchor for coaching cards. Its y matches CoachTop, so these cards hang down from
        /// it.
        /// </summary>
        static readonly Vector2 Coach = new Vector2(-510f, 400f);
        static readonly Vector2 BarPos = new Vector2(-875f, 20f);
        static readonly Vector2 PlayerPos = new Vector2(-660f, 150f);
        static readonly Vector2 MinePos = new Vector2(-365f, 100f);
        static readonly Vector2 TablePos = new Vector2(-40f, 20f);
        static readonly Vector2 GirlPos = new Vector2(380f, 150f);
        static readonly Vector2 DossierPos = new Vector2(755f, 150f);
        /// <summary>
        /// Its x of −62.5 is the middle of HandLeft and HandRight, (−650 + 525) / 2, so the fanned
        /// hand is centred on the strip.
        /// </summary>
        static readonly Vector2 HandPos = new Vector2(-62.5f, -250f);
        /// <summary>
        /// Right- and bottom-aligned by the sizes passed to UIKit.
        /// </summary>
        static readonly Vector2 PocketPos = new Vector2(UIKit.RightX(378f), UIKit.BottomY(PocketTile));
        const float HandLeft = -650f, HandRight = 525f;
        const float PileScale = 0.9f;
        const float FigureH = 760f;
        const float FigureBottom = -380f;
        const float BarW = 100f, BarH = 514f;
        const float MineW = 264f;
        const float DossierW = 330f;
        const float PocketTile = 118f;

        // ----- state ---------------------------------------------------------

        RectTransform handRoot, fxRoot, dossier, mine, herRow, table;
        PocketBar pocket;
        Image timerFill;
        TextMeshProUGUI pips, timerText;
        GameObject timer;
        RelationBar bar;
        CharacterView me, her;
        BubbleView myBubble, herBubble;
        Button deckButton, rethinkButton;

        /// <summary>
        /// Set by PlayCard and polled by Flow. Null means no card has been played on this turn yet.
        /// </summary>
        PlayResult played;
        /// <summary>
        /// Where the played card's flight starts. It is the clicked view's anchored position, or
        /// HandPos for a timeout or the public overload.
        /// </summary>
        Vector2 playedFrom;

        /// <summary>
        /// Read by ShowEnd for the before-and-after summary. It is taken before the evening effect
        /// or any of her hits.
        /// </summary>
        int relationAtStart;
        /// <summary>
        /// True while a banner waits to be closed. UseItem and the pocket's usable check refuse
        /// items during that time.
        /// </summary>
        bool bannerOpen;
        /// <summary>
        /// Left at zero on untimed turns, so Rethink refills the clock only on a timed turn that
        /// still has time.
        /// </summary>
        float timeLeft;

        // ----- build ---------------------------------------------------------

        public override void Build()
        {
            Backdrop("bg_apartment_evening", 0f);
            RunHud.Create(Root, false);

            // Resume the quarrel a saved game came in with; otherwise pick one.
            var quarrel = Run.quarrel != null ? Run.quarrel : Run.PickQuarrel();
            // A quarrel kept in Run is resumed; otherwise Run picks one.
            Fight = new Fight(Run, quarrel);
            relationAtStart = Run.relation;

            // Boss quarrels get a crown before the topic title.
            string crown = quarrel.tier == QuarrelTier.Boss ? "👑 " : "";
            var title = UIKit.Label(Root, "Topic", crown + quarrel.emoji + " «" + quarrel.title + "»",
                38f, Theme.TextLight, TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Center(title.rectTransform, 60f, 484f, 880f, 60f);
            // A long title shrinks as far as 22 to fit the 880 width.
            title.enableAutoSizing = true;
            title.fontSizeMin = 22f;
            title.fontSizeMax = 38f;

            // Starts empty and is filled by RefreshCounters.
            pips = UIKit.Label(Root, "Pips", "", 26f, Theme.TextLight, TextAlignmentOptions.Center, FontStyles.Normal);
            UIKit.Center(pips.rectTransform, 0f, 424f, 900f, 34f);
            Outline(pips);
            TooltipTrigger.Attach(pips, () => "Сколько её реплик осталось этим вечером");

            me = CharacterView.Create(Root, "Me", Run.character.artKey, Run.character.emoji, FigureH);
            // A bottom-centre pivot puts the figure's feet at FigureBottom whatever the art's
            // width.
            UIKit.Anchor(UIKit.Rt(me), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0), PlayerPos.x, FigureBottom,
                UIKit.Rt(me).sizeDelta.x, FigureH);
            me.Set("stand", "calm");
            her = CharacterView.Create(Root, "Her", Run.girl.artKey, Run.girl.emoji, FigureH);
            UIKit.Anchor(UIKit.Rt(her), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0), GirlPos.x, FigureBottom,
                UIKit.Rt(her).sizeDelta.x, FigureH);
            her.Set("calm", "serious");

            bar = RelationBar.Create(Root, "Relation");
            UIKit.Center(UIKit.Rt(bar), BarPos.x, BarPos.y, BarW, BarH);
            // The final true is passed only here, at the first fill. Every later Set call passes
            // false.
            bar.Set(Run.relation, Run.balance.maxRelation, true);

            // A 10×10 anchor at the table's centre. ThrowOnTable parents every pile card here.
            table = UIKit.Center(UIKit.NewRect("Pile", Root), TablePos.x, TablePos.y, 10, 10);

            herRow = UIKit.Center(UIKit.NewRect("Her", Root), GirlPos.x, -140f, 420f, 56f);
            mine = UIKit.Sheet(Root, "Mine", false).rectTransform;
            UIKit.Anchor(mine, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 1), MinePos.x, 215f, MineW, 200f);
            dossier = UIKit.Sheet(Root, "Dossier", false).rectTransform;
            UIKit.Anchor(dossier, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 1), DossierPos.x, 370f, DossierW, 440f);
            BuildDossier();

            myBubble = BubbleView.Create(Root, "MyBubble", new Vector2(-400f, 330f), new Vector2(480f, 150f), false);
            herBubble = BubbleView.Create(Root, "HerBubble", new Vector2(40f, 325f), new Vector2(600f, 190f), true);
            BuildTimer();
            // Stretched over Root, so BuildHand positions the cards in Root's coordinates.
            handRoot = UIKit.Stretch(UIKit.NewRect("Hand", Root));

            rethinkButton = UIKit.Btn(Root, "Btn_Rethink", Names.Rethink + " Подумать",
                Theme.Nerves, Rethink, 30f);
            UIKit.Center(UIKit.Rt(rethinkButton), UIKit.LeftX(250f), UIKit.BottomY(84f), 250f, 84f);
            var rethinkCaption = UIKit.Caption(rethinkButton);
            rethinkCaption.textWrappingMode = TextWrappingModes.NoWrap;
            UIKit.Stretch(rethinkCaption.rectTransform, 22f, 10f, 22f, 16f);
            TooltipTrigger.Attach(rethinkButton.GetComponent<Image>(), () => "Сменить всю руку. Раз за ссору");

            deckButton = UIKit.Btn(Root, "Btn_Deck", "", Theme.PanelDark,
                () => DeckOverlay.Show(Root, Run.deck, "Твоя колода"), 30f);
            UIKit.Center(UIKit.Rt(deckButton), UIKit.LeftX(250f), UIKit.BottomY(84f) + 100f, 250f, 80f);

            // The usable check is run again on each RefreshUsable call, so banners, Fight state
            // and tutorial limits all take effect.
            pocket = PocketBar.Create(Root, Run, PocketTile, UseItem,
                item => !bannerOpen && Fight.CanUse(item) && TutorialAllowsItem(item));
            UIKit.Center(UIKit.Rt(pocket), PocketPos.x, PocketPos.y, UIKit.Rt(pocket).sizeDelta.x, PocketTile);
            var pocketTitle = UIKit.Label(Root, "PocketTitle", "👝 Карман", 26f, Theme.TextLight,
                TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Center(pocketTitle.rectTransform, PocketPos.x, PocketPos.y + PocketTile / 2 + 22f, 380f, 36f);
            Outline(pocketTitle);

            // Created after the hand and pocket so floating text and banners draw above them.
            fxRoot = UIKit.Stretch(UIKit.NewRect("Fx", Root));

            // The tutorial overlay is created last so it starts above everything else.
            if (Run.tutorial)
                tutRoot = UIKit.Stretch(UIKit.NewRect("Tutorial", Root));

            // Fills every readout once before the first turn.
            RefreshCounters();
            RefreshHer();
            RefreshMine();
            RefreshButtons();

            // Started last, once every view Flow touches exists.
            StartCoroutine(Flow());
        }

        void BuildDossier()
        {
            // The builder returns the height it used, and the sheet is resized to fit.
            var height = DossierView.BuildHer(dossier, Run, DossierW, false);
            dossier.sizeDelta = new Vector2(DossierW, height);
        }

        void BuildTimer()
        {
            // A 96×96 dial just right of the table, hidden until a timed turn.
            var root = UIKit.Center(UIKit.NewRect("Timer", Root), TablePos.x + 190f, -70f, 96f, 96f);
            timer = root.gameObject;

            // If the back art is missing, a plain circle is used instead.
            var back = UIKit.Picture(root, "Back", "timer_back", true);
            if (back)
            {
                UIKit.Stretch(back.rectTransform);
            }
            else
            {
                UIKit.Stretch(UIKit.Circle(root, "Back", Theme.Background).rectTransform);
            }

            // The timer_fill art is used when present, otherwise a circle sprite.
            timerFill = UIKit.Img(root, "Fill", Theme.Bad, Art.Get("timer_fill") ?? UIKit.CircleSprite, false);
            UIKit.Stretch(timerFill.rectTransform);
            // A radial fill starting at the top. Flow sets fillAmount each frame to the share of
            // time left.
            timerFill.type = Image.Type.Filled;
            timerFill.fillMethod = Image.FillMethod.Radial360;
            timerFill.fillOrigin = (int)Image.Origin360.Top;

            timerText = UIKit.Label(root, "Seconds", "", 34f, Theme.TextLight, TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Stretch(timerText.rectTransform);

            timer.SetActive(false);
        }

        void RefreshCounters()
        {
            // One dot per round, filled for the rounds before Fight.Round. With 5 rounds and Round
            // 2 it reads "● ● ○ ○ ○".
            pips.text = string.Join(" ", Enumerable.Range(0, Fight.Rounds).Select(i => i < Fight.Round ? "●" : "○"));
            UIKit.Caption(deckButton).text = $"{Names.Deck} {Run.deck.Count}";
        }

        void RefreshHer()
        {
            // Chips go in this order: wanted suit, double hit, her softened hit, and the suit she
            // is tired of. Each is added only when its condition holds.
            var facts = new List<(string text, string tip, Color color)>();
            var want = Fight.Want;
            if (want != Suit.None)
                facts.Add(("Хочет " + Names.Icon(want),
                    Names.Title(want) + ": карты этой масти — в полную силу, остальные — вполовину",
                    Theme.SuitColor(want)));
            if (Fight.NextIsBig)
                facts.Add((Names.Big + "×2", "Набирает воздух: следующий удар двойной", Theme.Bad));
            if (Fight.ShieldUp)
                facts.Add(("½", "Её следующий удар — вполовину", Theme.Good));
            if (Fight.LastSuit != Suit.None)
                facts.Add(("Надоело " + Names.Icon(Fight.LastSuit),
                    Names.Title(Fight.LastSuit) + " второй раз подряд — вполовину. Смени тему!",
                    Theme.Hex("8A7A90")));

            UIKit.Chips(herRow, facts, 54f, 32f, true);
        }

        void RefreshMine()
        {
            // Rebuilt from scratch, then resized to the height the builder returns.
            var height = DossierView.BuildMine(mine, Run, MineW, Fight, false);
            mine.sizeDelta = new Vector2(MineW, height);
        }

        void RefreshButtons()
        {
            // The rethink button needs the player's turn, an unused rethink and tutorial
            // permission.
            rethinkButton.interactable = CanPlay && !Fight.RethinkUsed && TutorialAllowsRethink;
            if (pocket != null) pocket.RefreshUsable();
        }

        // ----- pocket --------------------------------------------------------

        public void UseItem(PocketItemData item)
        {
            // Items are refused while a banner is open or when the tutorial has not opened this
            // one.
            if (bannerOpen || !TutorialAllowsItem(item)) return;

            var result = Fight.UseItem(item);
            // A null result means Fight refused the item, and nothing is shown.
            if (result == null) return;

            Tooltip.Hide();
            Pop(PocketPos, item.emoji + " " + item.Effect(), Theme.Good, 44f);
            Sfx.Play("item");
            // A positive value, drawn cards and a changed wish each add their own sound on top of
            // the item sound.
            if (result.value > 0) Sfx.Play("heal");
            if (result.drawn > 0) Sfx.Play("deal");
            if (result.wantChanged) Sfx.Play("wild");
            me.Bump();

            if (result.value != 0)
            {
                bar.Set(Run.relation, Run.balance.maxRelation, false);
                Pop(BarPos, Names.Signed(result.value), Theme.Good, 64f);
            }

            if (result.revealed != null)
            {
                Pop(DossierPos, result.revealed.title + "!", Theme.Energy, 40f);
                BuildDossier();
            }

            if (result.wantChanged)
                Pop(GirlPos, Names.Icon(CardAction.Wild) + " " + Names.Icon(Fight.Want), Theme.SuitColor(Fight.Want), 56f);

            pocket.Refresh();
            RefreshHer();
            RefreshMine();
            RefreshCounters();
            // Clickable only during the player's turn. The cards slide in only if the item drew
            // some.
            BuildHand(interactive: CanPlay, slideIn: result.drawn > 0);

            // An item may leave nothing to play; the turn is then passed.
            if (CanPlay && Fight.Hand.Count == 0)
            {
                // With played still null, Flow skips ShowPlay for this turn once its wait loop
                // ends.
                CanPlay = false;
                Fight.Pass();
            }

            RefreshButtons();
        }

        // ----- hand ----------------------------------------------------------

        void BuildHand(bool interactive, bool slideIn)
        {
            // Each build starts from an empty strip.
            ClearHand();
            var hand = Fight.Hand;
            if (hand.Count == 0) return;

            // Cards spread over the strip, overlapping as the hand grows.
            const float cardW = CardView.Width;
            // The gap between cards is the card width plus 20, shrunk when the strip is too
            // narrow. For a card 200 wide, 5 cards get min(220, 975 / 4 = 243.75) = 220 with no
            // overlap, and 8 cards get min(220, 139.3), so they overlap.
            float stride = hand.Count > 1
                ? Mathf.Min(cardW + 20f, (HandRight - HandLeft - cardW) / (hand.Count - 1))
                : 0f;
            // Centres the fan on HandPos.x. A single card has stride 0 and sits at the centre.
            float firstX = HandPos.x - stride * (hand.Count - 1) / 2f;

            // A non-interactive build passes no handler at all.
            System.Action<HandCard> onClick = interactive
                ? c => PlayCard(c.Card, ((RectTransform)c.transform).anchoredPosition)
                : null;

            for (int i = 0; i < hand.Count; i++)
            {
                // Cards the tutorial has not opened get no click handler.
                var tutorialPlayable = TutorialAllowsCard(hand[i]);
                var view = HandCard.Create(handRoot, hand[i], i,
                    firstX + i * stride, HandY,
                    HandScale, Fight.Rate(hand[i], true),
                    tutorialPlayable ? onClick : null, slideIn);

                // Turns off hit-testing too, so the card cannot be clicked.
                if (!interactive || !tutorialPlayable)
                    view.GetComponent<Image>().raycastTarget = false;
                // Dims the closed cards only on clickable builds, where the contrast with the open
                // card matters.
                if (interactive && TutorialDims(hand[i]))
                    view.GetComponentInChildren<CanvasGroup>().alpha = 0.45f;
            }
        }

        void ClearHand()
        {
            // Destroy takes effect at the end of the frame, so the old views stay in the hierarchy
            // until then.
            foreach (Transform child in handRoot) Destroy(child.gameObject);
        }

        // ----- her line ------------------------------------------------------

        /// <summary>A card, flying at the middle of the table.</summary>
        void ThrowOnTable(RectTransform card, Vector2 from)
        {
            // Passing false keeps the local layout, so the card is placed in the table's own
            // space.
            card.SetParent(table, false);
            // The start point is given relative to TablePos because the pile's origin is the
            // table's centre.
            PileCard.Throw(card, from - TablePos, PileScale);
            while (table.childCount > 8) DestroyImmediate(table.GetChild(0).gameObject);
        }

        RectTransform BuildHerCard(HerTurn turn)
        {
            var want = Fight.Want;
            // The hit in her card's colour, followed by the big mark when the hit is doubled.
            string value = $"<color=#D63A4F>−{turn.hit}</color>" + (turn.big ? Names.Big : "");
            var face = CardView.Frame(table, "HerCard", CardView.FrameName(want, false),
                Theme.SuitColor(want), want != Suit.None ? "suit_" + Names.Key(want) : null,
                Run.girl.portrait, Run.girl.emoji, value);

            // Tags for bad cards added to the hand and for a timed line go on a second line under
            // her words.
            var tags = new List<string>();
            if (turn.badCards > 0) tags.Add($"+{turn.badCards}{Names.BadCard}");
            if (turn.timed) tags.Add(Names.Timer);

            string line = "«" + turn.line + "»"
                + (tags.Count > 0 ? "\n<color=#D63A4F>" + string.Join("  ", tags) + "</color>" : "");

            var text = UIKit.Label(face, "Line", line, 20f, Theme.Text, TextAlignmentOptions.Center, FontStyles.Italic);
            CardView.Zone(text.rectTransform, 40f, 446f, 472f, 684f);
            // Long lines shrink as far as 11 to fit the card zone.
            text.enableAutoSizing = true;
            text.fontSizeMin = 11;
            text.fontSizeMax = 20f;
            return face;
        }

        /// <summary>
        /// The evening counts as good when today's stars reach the threshold in balance.
        /// </summary>
        static bool EffectIsGood => Run.starsToday >= Run.balance.starsForBuff;

        // ----- flow ----------------------------------------------------------

        IEnumerator Flow()
        {
            // A short pause so the screen is seen before anything happens.
            yield return new WaitForSeconds(0.9f);

            // True only for the first hand shown, which gets the shuffle sound and the slide-in.
            bool firstDeal = true;

            // The tutorial intro comes before the evening effect.
            if (Run.tutorial) yield return TutorialIntro();

            var effect = Run.eveningEffect;
            if (effect != null)
            {
                // The evening effect is applied before her first line.
                Fight.ApplyEveningEffect();
                var verdict = EffectIsGood ? "После отличной смены" : "После тяжёлой смены";
                yield return ShowBanner($"<size=60%>{verdict}</size>\n{effect.emoji} {effect.title}   <b>{effect.Effect()}</b>",
                    EffectIsGood ? Theme.Good : Theme.Bad);
                // The effect may have changed what the rethink button and the pocket allow.
                RefreshButtons();
            }

            while (!Fight.Over)
            {
                // A random event can come before her line, and it can end the fight on its own.
                var ev = Fight.NextEvent();
                if (ev != null)
                {
                    yield return ShowEvent(ev);
                    if (Fight.Over) break;
                }

                // The counters and her chips are refreshed after this call, since it moves the
                // round forward.
                var turn = Fight.NextHerTurn();
                RefreshCounters();
                RefreshHer();

                var (herPose, herFace, bubble) = Acting.HerLine(turn, Fight.Want);
                her.Set(herPose, herFace);
                her.Bump();
                myBubble.Hide();
                // A skipped turn shows no card and no damage.
                if (turn.skipped)
                {
                    herBubble.Say("…", bubble, null);
                    Pop(GirlPos, Names.Icon(CardAction.Skip), Theme.TextLight, 64f);
                    Sfx.Play("skip");
                }
                else
                {
                    herBubble.Say(turn.line, bubble, Fight.Want != Suit.None ? Theme.SuitColor(Fight.Want) : (Color?)null);
                    Sfx.Talk(true, bubble == BubbleKind.Shout || turn.big);
                    ThrowOnTable(BuildHerCard(turn), GirlPos);
                    Sfx.Play("card_her");
                }
                RefreshButtons();

                var (myPose, myFace) = Acting.MyListening(turn);
                me.Set(myPose, myFace);

                // Time to read her line; any key or click cuts it short.
                yield return Beat(0.7f);

                if (!turn.skipped)
                {
                    // The bar is set from Run.relation only after the beat, so the loss lands once
                    // the line has been read.
                    bar.Set(Run.relation, Run.balance.maxRelation, false);
                    if (turn.hit > 0)
                        Pop(BarPos,
                            $"−{turn.hit}" + (turn.big ? " " + Names.Big : "")
                            + (turn.softened ? " ½" : ""), Theme.Bad, 64f);
                    if (turn.hit > 0) Sfx.Play(turn.big ? "big_hit" : "hit");
                    if (turn.badCards > 0)
                        Pop(HandPos, $"+{turn.badCards} {Names.BadCard}", Theme.Bad, 56f);
                    if (turn.badCards > 0) Sfx.Play("deal", 0.9f, 0.8f);
                }

                // The deck shuffles on the first deal only.
                if (firstDeal) Sfx.Play("shuffle");
                // The hand is first shown closed so her effects on it can be seen before play.
                BuildHand(interactive: false, slideIn: firstDeal);
                firstDeal = false;
                yield return new WaitForSeconds(0.3f);
                // Her hit may have ended the fight.
                if (Fight.Over) break;

                // With nothing in the hand the turn is passed and her next line follows.
                if (Fight.Hand.Count == 0)
                {
                    Fight.Pass();
                    continue;
                }

                // Cleared before the hand opens so that an earlier result cannot end this turn's
                // wait.
                played = null;
                BuildHand(interactive: true, slideIn: false);
                CanPlay = true;
                RefreshButtons();

                // Coaching comes before the clock is set, so the modal cards use no turn time.
                if (Run.tutorial) yield return TutorialMyTurn(Fight.Round);

                // Zero means untimed; the dial stays hidden and nothing counts down.
                float limit = turn.timed ? Run.balance.turnSeconds : 0f;
                timeLeft = limit;
                timer.SetActive(limit > 0);
                if (limit > 0)
                {
                    Pop(HandPos, Names.Timer + " Быстрее!", Theme.Bad, 56f);
                    Sfx.Play("popup");
                }

                // Starting at −1 makes the first whole second tick.
                int lastSecond = -1;
                while (played == null && Fight.WaitingForCard)
                {
                    if (limit > 0)
                    {
                        timeLeft -= Time.deltaTime;
                        // Ticks once whenever the rounded-up second changes. With 10 seconds the
                        // first frame reads 10 and ticks, and 2 and 1 tick louder and higher.
                        int second = Mathf.CeilToInt(timeLeft);
                        if (second != lastSecond && second > 0)
                            Sfx.Play("tick", second <= 2 ? 1f : 0.6f, second <= 2 ? 1.25f : 1f, 0f);
                        lastSecond = second;
                        timerFill.fillAmount = Mathf.Clamp01(timeLeft / limit);
                        timerText.text = Mathf.CeilToInt(Mathf.Max(0, timeLeft)).ToString();
                        // When time runs out a random card from the hand is played from HandPos.
                        // Its result ends the wait.
                        if (timeLeft <= 0)
                            PlayCard(Fight.Hand[Random.Range(0, Fight.Hand.Count)], HandPos);
                    }
                    yield return null;
                }

                // The turn is closed before any result is animated.
                timer.SetActive(false);
                CanPlay = false;
                RefreshButtons();
                BuildHand(interactive: false, slideIn: false);

                // Nothing is animated when the turn ended without a card.
                if (played != null)
                    yield return ShowPlay(played);
                if (Run.tutorial && played != null && !Fight.Over)
                    yield return TutorialAfterPlay(Fight.Round);
            }

            // A short pause after the last turn before the end panel.
            yield return new WaitForSeconds(0.4f);
            ShowEnd();
        }

        IEnumerator ShowPlay(PlayResult p)
        {
            // Poses the player, swaps the speech bubbles and throws the card from where it was
            // played.
            var (myPose, myFace) = Acting.MyPlay(p);
            me.Set(myPose, myFace);
            me.Bump();
            herBubble.Hide();
            myBubble.Say(p.card.title, BubbleKind.Normal, null);
            Sfx.Talk(false, false);

            ThrowOnTable(CardView.Create(table, p.card, "MyCard", p.rating), playedFrom);
            Sfx.Play("card_play");
            // Lets the card land before the outcome is shown.
            yield return new WaitForSeconds(0.4f);

            PlayOutcome(p);
            bar.Set(Run.relation, Run.balance.maxRelation, false);

            var (herPose, herFace) = Acting.HerReaction(p);
            her.Set(herPose, herFace);

            // A blocked card shows only the blocked mark, with no verdict and no value.
            if (p.rating.blocked)
                Pop(BarPos, Names.Blocked, Theme.Bad, 64f);
            else
            {
                // Only one verdict pop is shown, in this order of priority: rolled, doubled,
                // tired, matched, half.
                if (p.rolled)
                {
                    // Risk cards and the other rolled cards use different verdict words.
                    string verdict = p.card.action == CardAction.Risk
                        ? (p.success ? "Зашло!" : "Не зашло…")
                        : (p.success ? "Поверила" : "Не верю!");
                    Pop(TablePos, Names.Icon(p.card.action) + " " + verdict, p.success ? Theme.Good : Theme.Bad, 56f);
                }
                else if (p.doubled) Pop(TablePos, "×2!", Theme.Energy, 56f);
                else if (p.rating.tired) Pop(TablePos, "Надоело: ½", Theme.Bad, 48f);
                else if (p.rating.matched) Pop(TablePos, "В тему!", Theme.Energy, 48f);
                else if (p.rating.half) Pop(TablePos, "Мимо темы: ½", Theme.TextLight, 44f);

                // The value pop is green for a gain and red for a loss, and is skipped at zero.
                if (p.value != 0)
                    Pop(BarPos, Names.Signed(p.value),
                        p.value > 0 ? Theme.Good : Theme.Bad, 64f);
            }

            // Side effects each get a pop even when the value was zero.
            if (p.card.action == CardAction.Reverse)
                Pop(GirlPos, Names.Icon(CardAction.Reverse), Theme.Energy, 64f);
            if (p.skipQueued)
                Pop(GirlPos, Names.Icon(CardAction.Skip), Theme.TextLight, 64f);
            if (p.wantChanged)
                Pop(GirlPos, Names.Icon(CardAction.Wild) + " " + Names.Icon(Fight.Want), Theme.SuitColor(Fight.Want), 56f);
            if (p.cleansed > 0)
                Pop(HandPos, $"{Names.Icon(CardAction.Cleanse)} −{p.cleansed}{Names.BadCard}", Theme.Good, 56f);
            foreach (var h in p.revealed)
                Pop(DossierPos, h.title + "!", Theme.Energy, 40f);
            // The dossier is rebuilt once, and only when something was revealed.
            if (p.revealed.Count > 0) BuildDossier();

            RefreshCounters();
            RefreshHer();
            RefreshMine();
            RefreshButtons();
            // Redraws the closed hand after the play.
            BuildHand(interactive: false, slideIn: false);

            // Her answer to the card arrives a beat after it lands.
            if (!string.IsNullOrEmpty(p.reaction))
            {
                yield return Beat(0.35f);
                herBubble.Say(p.reaction, p.rating.blocked ? BubbleKind.Shout : BubbleKind.Normal, null);
                Sfx.Talk(true, p.rating.blocked);
                her.Bump();
                // Reading time grows with the reaction's length, clamped to 1.3–2.2 s. 10
                // characters give 1.15, raised to 1.3; 40 give 1.9; 80 give 2.9, cut to 2.2.
                yield return Beat(Mathf.Clamp(0.9f + p.reaction.Length * 0.025f, 1.3f, 2.2f));
            }
            else
                yield return Beat(0.6f);
        }

        static void PlayOutcome(PlayResult p)
        {
            // Exactly one main sound plays, by priority: blocked, roll, tired, match or doubled,
            // heal.
            if (p.rating.blocked) Sfx.Play("blocked");
            else if (p.rolled) Sfx.Play("dice");
            else if (p.rating.tired) Sfx.Play("tired");
            else if (p.doubled || p.rating.matched) Sfx.Play("match");
            else if (p.value > 0) Sfx.Play("heal");
            // A loss adds a quieter hit on top of the main sound.
            if (!p.rating.blocked && p.value < 0) Sfx.Play("hit", 0.8f);
            // A success or fail sound follows the dice on any roll that was not blocked.
            if (!p.rating.blocked && p.rolled) Sfx.Play(p.success ? "success" : "fail", 1f, 1f, 0.03f, 0);
            switch (p.card.action)
            {
                case CardAction.Reverse: Sfx.Play("reverse"); break;
                case CardAction.Skip: Sfx.Play("skip"); break;
                case CardAction.Wild: Sfx.Play("wild"); break;
            }
            // A sparkle is added when bad cards were swept out.
            if (p.cleansed > 0) Sfx.Play("sparkle");
        }

        /// <summary>
        /// A held pause that any key or click cuts short.
        /// </summary>
        static IEnumerator Beat(float seconds)
        {
            // Skips the frame the beat started in, so the press that led here cannot end it at
            // once.
            yield return null;
            // Counts real frame time and ends early on a left click or any key pressed this frame.
            for (float t = 0; t < seconds; t += Time.deltaTime)
            {
                // The mouse and keyboard can be null when no such device is present.
                var mouse = Mouse.current;
                var kb = Keyboard.current;
                if ((mouse != null && mouse.leftButton.wasPressedThisFrame) ||
                    (kb != null && kb.anyKey.wasPressedThisFrame))
                    yield break;
                yield return null;
            }
        }

        IEnumerator ShowEvent(EventData ev)
        {
            RefreshHer();
            // Shows the changed hand, closed, under the banner. It slides in when the event dealt
            // a new hand.
            BuildHand(false, slideIn: ev.kind == EventKind.NewHand);
            yield return ShowBanner($"<size=60%>Случай!</size>\n{ev.emoji} {ev.title}   <b>{ev.Effect()}</b>", Theme.Energy);
        }

        IEnumerator ShowBanner(string text, Color color)
        {
            // Local flag set by either the shade's click or the button.
            bool closed = false;
            // Blocks pocket items until the banner is closed.
            bannerOpen = true;
            Sfx.Play("event");

            var shade = UIKit.Img(fxRoot, "BannerShade", new Color(0.1f, 0.06f, 0.12f, 0.55f), null, true);
            UIKit.Stretch(shade.rectTransform);
            // A Button on the full-screen shade lets a click anywhere close the banner. With no
            // transition, the shade does not tint when pressed.
            var catcher = shade.gameObject.AddComponent<Button>();
            catcher.transition = Selectable.Transition.None;
            catcher.onClick.AddListener(() => closed = true);

            var panel = UIKit.Panel(shade.transform, "Banner", color, false);
            UIKit.Center(panel.rectTransform, 0, 150, 1100f, 190f);
            var label = UIKit.Label(panel.transform, "Text", text, 44f, UIKit.TextOn(color),
                TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Stretch(label.rectTransform, 20f, 10f, 20f, 10f);
            label.enableAutoSizing = true;
            label.fontSizeMin = 24f;
            label.fontSizeMax = 44f;

            StartCoroutine(Bump(panel.rectTransform));
            UIKit.Center(UIKit.Rt(UIKit.Btn(shade.transform, "Btn_BannerNext", "Дальше →", Theme.Accent,
                () => closed = true, 36f)), 0, -20f,
                340f, 96f);

            // Events and the evening effect may have changed the relation, so the bar is updated
            // while the banner is up.
            bar.Set(Run.relation, Run.balance.maxRelation, false);
            while (!closed) yield return null;
            // Cleared before the shade is destroyed, so items work again straight away.
            bannerOpen = false;
            Destroy(shade.gameObject);
        }

        // ----- playing -------------------------------------------------------

        public void PlayCard(CardData card) => PlayCard(card, HandPos);

        void PlayCard(CardData card, Vector2 from)
        {
            // Ignored outside the player's turn or when the tutorial has not opened the card.
            if (!CanPlay || !TutorialAllowsCard(card)) return;
            var result = Fight.Play(card);
            // A refused card leaves the turn open.
            if (result == null) return;

            // Cleared at once so a second click before Flow resumes is ignored.
            CanPlay = false;
            Tooltip.Hide();
            // Removes the coaching card that asked for this play.
            TutorialClear();
            playedFrom = from;
            // Flow's wait loop picks this up on its next frame.
            played = result;
        }

        public void Rethink()
        {
            // Allowed only during the player's turn and when the tutorial permits it.
            if (!CanPlay || !TutorialAllowsRethink) return;
            // Fight decides whether a rethink is allowed; a refusal changes nothing.
            if (!Fight.Rethink()) return;

            // A rethink restores the full clock.
            if (timeLeft > 0) timeLeft = Run.balance.turnSeconds;
            Pop(HandPos, Names.Rethink, Theme.Nerves, 64f);
            Sfx.Play("shuffle");
            // The new hand is clickable and slides in.
            BuildHand(true, slideIn: true);
            RefreshButtons();
        }

        // ----- fx ------------------------------------------------------------

        void Pop(Vector2 pos, string text, Color color, float size = 48f) =>
            FloatingText.Show(fxRoot, pos + new Vector2(0, 60f), text, color, size);

        /// <summary>
        /// The scale rises to 1.07 and returns in about 0.2 s, because t advances five times real
        /// time.
        /// </summary>
        static IEnumerator Bump(RectTransform rt)
        {
            for (float t = 0; t < 1; t += Time.deltaTime * 5)
            {
                // Stops if the panel was destroyed mid-pulse.
                if (rt == null) yield break;
                float s = 1 + 0.07f * Mathf.Sin(t * Mathf.PI);
                rt.localScale = new Vector3(s, s, 1);
                yield return null;
            }
            // Sets the scale back to exactly 1, since the last step rarely ends at t = 1.
            if (rt != null) rt.localScale = Vector3.one;
        }

        // ----- end -----------------------------------------------------------

        void ShowEnd()
        {
            // Removes the hand and refreshes the pocket tiles before the panel covers the screen.
            ClearHand();
            pocket.RefreshUsable();
            myBubble.Hide();
            herBubble.Hide();
            // The tutorial ends with its own panel.
            if (Run.tutorial) { TutorialEnd(); return; }

            var end = UIKit.Img(Root, "End", Theme.Dim, null, true);
            UIKit.Stretch(end.rectTransform);
            var panel = UIKit.Center(UIKit.Sheet(end.transform, "Box", false).rectTransform, 0f, 40f, 800f, 440f);

            // The losing path shows her leaving and routes to the game-over screen.
            if (Run.IsOver)
            {
                Sfx.Play("gameover");
                her.Set("turned_away", "leaving");
                me.Set("excuse", "panic");

                UIKit.Place(UIKit.Label(panel, "Title", "💔 Искра погасла", 60f, Theme.Bad, TextAlignmentOptions.Center, FontStyles.Bold).rectTransform,
                    30f, 50f, 740f, 90f);
                var leaveLines = Run.girl.leaveLines;
                // With no leave lines the body is left empty.
                string line = leaveLines.Count > 0
                    ? "«" + leaveLines[Random.Range(0, leaveLines.Count)] + "»"
                    : "";
                UIKit.Place(UIKit.Label(panel, "Body", line, 32f, Theme.TextMuted, TextAlignmentOptions.Center, FontStyles.Normal).rectTransform,
                    40f, 150f, 720f, 120f);
                UIKit.Center(UIKit.Rt(UIKit.Btn(panel, "Btn_FightDone", "Дальше", Theme.PanelDark, () => Go<GameOverScreen>(), 36f)),
                    0f, -132f, 360f, 96f);
                return;
            }

            // Adds the evening bonus and uses the returned amount, which is shown only when it is
            // positive.
            int bonus = Run.ChangeRelation(Run.balance.eveningBonus);
            bar.Set(Run.relation, Run.balance.maxRelation, false);
            her.Set("calm", "happy");
            me.Set("hug", "caring");

            // The final day's win leads to Win; any other day leads to NextDay.
            bool final = Run.IsLastDay;
            Sfx.Play(final ? "victory" : "fight_win");
            UIKit.Place(UIKit.Label(panel, "Title",
                final ? "💞 Помирились!"
                      : Names.Evening + " Вечер пережили",
                60f, Theme.Good, TextAlignmentOptions.Center, FontStyles.Bold).rectTransform,
                30f, 50f, 740f, 90f);

            string evening = $"{Names.Relation} {relationAtStart} → <b>{Run.relation}</b>";
            if (bonus > 0)
                evening += "\n<size=60%>помирились перед сном " + Names.Signed(bonus) + "</size>";
            // Warns of a boss when tomorrow's day number divides evenly. With a boss every 3 days,
            // day 2 gives 3 % 3 = 0 and shows the warning, while day 1 gives 2 and does not.
            if (!final && Run.balance.bossEveryDays > 0 &&
                (Run.day + 1) % Run.balance.bossEveryDays == 0)
                evening += "\n<size=60%>⚠\uFE0F Завтра 👑</size>";

            UIKit.Place(UIKit.Label(panel, "Body", evening, 54f, Theme.Text, TextAlignmentOptions.Center, FontStyles.Normal).rectTransform,
                40f, 140f, 720f, 150f);

            if (final)
            {
                UIKit.Center(UIKit.Rt(UIKit.Btn(panel, "Btn_FightDone", "Дальше →", Theme.Accent, Win, 36f)),
                    0f, -132f, 400f, 96f);
                return;
            }
            UIKit.Center(UIKit.Rt(UIKit.Btn(panel, "Btn_FightDone", "Новый день →", Theme.Accent, NextDay, 36f)),
                0f, -132f, 400f, 96f);
        }

        static void Win()
        {
            // The run is marked won before the game-over screen opens.
            Run.won = true;
            Go<GameOverScreen>();
        }

        static void NextDay()
        {
            // Advances the run before opening the day's first screen.
            Run.NextDay();
            Go<WorkScreen>();
        }
    }
}
