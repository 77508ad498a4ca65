using System.Linq;

namespace LoversQuarrel
{
    /// <summary>
    /// Мимика и реплики — всё, что персонажи «играют» в диалоге.
    /// Чистые функции: каждая по состояниям раунда выбирает пару <c>(поза, лицо)</c>
    /// и — для реплик девушки — облачко мысли.
    /// </summary>
    public static class Acting
    {
        /// <summary>Обычное состояние, когда на сцене тихо.</summary>
        public const string HerIdlePose = "calm", HerIdleFace = "serious";
        public const string MyIdlePose = "stand", MyIdleFace = "calm";

        /// <summary>Как Она выдаёт свой ход.</summary>
        public static (string pose, string face, BubbleKind kind) HerLine(HerTurn turn, Suit want)
        {
            // A skipped turn wins over every other flag, so a skipped big or timed move still
            // shows calm with a thought bubble.
            if (turn.skipped) return ("calm", "calm", BubbleKind.Thought);
            if (turn.big) return ("hands_on_hips", "angry", BubbleKind.Shout);
            // Bad cards are checked before the timer, so a move that is both timed and carries bad
            // cards shows crossed arms with a normal bubble, not a shout.
            if (turn.badCards > 0) return ("arms_crossed", HerIdleFace, BubbleKind.Normal);
            if (turn.timed) return ("hands_on_hips", HerIdleFace, BubbleKind.Shout);
            // Only when no flag applies does the wanted suit pick the look; Suit.None or any
            // unlisted suit falls to the calm idle look.
            return want switch
            {
                Suit.Apology => ("arms_crossed", "angry", BubbleKind.Normal),
                Suit.Humor => ("turned_away", "tired", BubbleKind.Normal),
                Suit.Care => ("calm", "crying", BubbleKind.Sad),
                Suit.Food => ("hands_on_hips", "tired", BubbleKind.Normal),
                Suit.Gift => ("arms_crossed", "jealous", BubbleKind.Normal),
                _ => ("calm", HerIdleFace, BubbleKind.Normal)
            };
        }

        /// <summary>
        /// Её мимика на исход моей карты.
        /// </summary>
        public static (string pose, string face) HerReaction(PlayResult p)
        {
            // Blocked is checked first, so a blocked card shows her turned away even if its value
            // is positive.
            if (p.rating.blocked) return ("turned_away", "angry");   // 🚫
            // A negative value then shows anger before the action checks, whatever the card's
            // action is.
            if (p.value < 0) return ("arms_crossed", "angry");   // минусовая
            if (p.card.action == CardAction.Reverse) return ("hands_on_hips", "jealous");
            if (p.card.action == CardAction.Skip) return ("calm", "calm");
            // The threshold is inclusive: a plain card worth 20 with no match or like still gets
            // happy, while one worth 15 falls to the calm case below.
            if (p.rating.matched || p.rating.liked || p.value >= 20) return ("calm", "happy");
            if (p.value > 0) return ("calm", "calm");
            // Reached only by a value of zero that is not blocked, matched, liked, Reverse or
            // Skip.
            return ("arms_crossed", HerIdleFace);
        }

        /// <summary>Я, пока она выдаёт свой ход.</summary>
        public static (string pose, string face) MyListening(HerTurn turn)
        {
            // The order differs from HerLine: here timed comes before bad cards, so a timed move
            // with bad cards shows me panicking while she shows crossed arms.
            if (turn.skipped) return (MyIdlePose, "confident");
            if (turn.big) return ("excuse", "panic");
            if (turn.timed) return (MyIdlePose, "panic");
            if (turn.badCards > 0) return ("excuse", "guilty");                   // прилетело плохое
            return (MyIdlePose, "calm");
        }

        /// <summary>Моя мимика на сыгранную карту. Для рискованных карт
        /// она зависит от <c>p.success</c>.</summary>
        public static (string pose, string face) MyPlay(PlayResult p)
        {
            var c = p.card;
            // The bad flag is checked before the action, so a bad card with any action still shows
            // guilty.
            if (c.bad) return (MyIdlePose, "guilty");                   // плохая карта — всегда так
            // Listed actions return here; CardAction.None and any unlisted action fall through to
            // the suit choice below.
            switch (c.action)
            {
                case CardAction.Reverse: return (MyIdlePose, "confident");
                case CardAction.Skip: return ("excuse", "joking");
                case CardAction.Wild: return ("excuse", "panic");
                case CardAction.Cleanse: return (MyIdlePose, "calm");
                // Bluff and Risk are the only cases that read p.success, so their faces match the
                // roll outcome.
                case CardAction.Bluff: return ("excuse", p.success ? "confident" : "panic");
                case CardAction.Risk: return (MyIdlePose, p.success ? "joking" : "panic");
            }
            return c.suit switch
            {
                Suit.Apology => ("excuse", "guilty"),
                Suit.Humor => (MyIdlePose, "joking"),
                Suit.Care => ("hug", "caring"),
                Suit.Food => ("hug", "caring"),
                Suit.Gift => ("hug", "confident"),
                _ => (MyIdlePose, "calm")
            };
        }
    }
}
