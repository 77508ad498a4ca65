/*
 * Runs one quarrel as a turn loop: her scripted moves hit the relation in RunState, and the player
 * answers by playing cards from a hand. The constructor builds the draw pile and may pick one
 * round for a random event; ApplyEveningEffect is meant to run once before the first round. Each
 * round goes NextEvent, then NextHerTurn, which deals her hit, refills the hand and sets
 * WaitingForCard; then Play or Pass ends the player's turn, with Rethink and UseItem available
 * while waiting. Flags such as skipNext, doubleNext, halveNext, doubleMine and wantLocked carry an
 * effect from one step to the next. Rate turns a card into its current value, and Score builds the
 * hint from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LoversQuarrel
{
    public class Fight
    {
        public readonly RunState Run;
        public readonly QuarrelData Quarrel;
        /// <summary>
        /// Her moves copied from the quarrel; Rounds is their count and Round is the index of the
        /// next one to play.
        /// </summary>
        private readonly List<HerMove> moves = new();
        /// <summary>
        /// The top of the pile is the last element; Draw takes from the end.
        /// </summary>
        public readonly List<CardData> DrawPile = new();
        public readonly List<CardData> Hand = new();
        public readonly List<CardData> Discard = new();

        private BalanceData B => Run.balance;
        private int handSize;
        /// <summary>
        /// Added to her hit in round 1 only, with the result floored at zero.
        /// </summary>
        private int firstHitDelta;
        /// <summary>
        /// Added to the hand once, right after the first refill, so the hand can then hold one card
        /// more than handSize.
        /// </summary>
        private CardData startCard;
        /// <summary>
        /// -1 means no event; otherwise a round in 1..Rounds-1 that NextEvent compares with Round.
        /// </summary>
        private readonly int eventRound;
        /// <summary>
        /// skipNext cancels her next move; doubleNext makes her next move count as big.
        /// </summary>
        private bool skipNext, doubleNext;
        /// <summary>
        /// Set when the player picks Want this round, so her next move cannot overwrite it;
        /// NextHerTurn clears it again.
        /// </summary>
        private bool wantLocked;

        private bool halveNext;   // щит: следующий удар смягчён
        private bool doubleMine;  // удвоитель: следующая карта весит вдвое
        private bool eventDone;

        public int Rounds => moves.Count;
        public int Round { get; private set; }
        public Suit Want { get; private set; }
        public bool WaitingForCard { get; private set; }
        public bool Over { get; private set; }
        /// <summary>
        /// Starts at one; the evening effect can add more.
        /// </summary>
        public int RethinksLeft { get; private set; } = 1;
        public bool RethinkUsed => RethinksLeft <= 0;
        public int LastHit { get; private set; }
        public Suit LastSuit { get; private set; }
        public bool ShieldUp => halveNext;
        public bool DoubleUp => doubleMine;

        /// <summary>Ответ на повтор той же масти подряд.</summary>
        public static string TiredLine(Suit s) => s switch
        {
            Suit.Food => "Я уже наелась!",
            Suit.Gift => "Ты меня что, покупаешь?",
            Suit.Humor => "Уже не смешно.",
            Suit.Apology => "Ты это уже говорил.",
            Suit.Care => "Не души меня!",
            _ => "Опять то же самое?",
        };

        public Fight(RunState run, QuarrelData quarrel)
        {
            Run = run;
            Quarrel = quarrel;
            moves.AddRange(quarrel.moves);
            if (run.tutorial)
            {
                // Reversed because Draw takes from the end: deck [A, B, C] becomes pile [C, B, A],
                // so the tutorial draws A first and follows the deck order.
                DrawPile.AddRange(Enumerable.Reverse(run.deck));
                eventRound = -1;
            }
            else
            {
                DrawPile.AddRange(run.deck.OrderBy(_ => UnityEngine.Random.value));
                // Random.Range with ints excludes its maximum, so the event round is 1..Rounds-1
                // and always comes after her first move; it needs at least 3 moves and one
                // non-null event.
                eventRound = Rounds >= 3 && run.db.events.Any(e => e != null) ? UnityEngine.Random.Range(1, Rounds) : -1;
            }
            handSize = B.handSize;
        }

        /// <summary>Что оставил вечер — применяется один раз, до первого круга.</summary>
        public void ApplyEveningEffect()
        {
            var e = Run.eveningEffect;
            if (e == null) return;
            switch (e.kind)
            {
                case EveningKind.WeakFirst: firstHitDelta = -e.amount; break;
                case EveningKind.StrongFirst: firstHitDelta = e.amount; break;
                case EveningKind.BonusCard:
                case EveningKind.BadCard: startCard = e.card; break;
                case EveningKind.Comfort:
                case EveningKind.Relation: Run.ChangeRelation(e.amount); break;
                // The hand never drops below 2 cards, whatever the penalty.
                case EveningKind.HandSize: handSize = Mathf.Max(2, B.handSize + e.amount); break;
                case EveningKind.ExtraRethink: RethinksLeft += e.amount; break;
            }
            // A relation change from the evening can end the run before the fight starts.
            if (Run.IsOver) Over = true;
        }

        /// <summary>
        /// A preview of whether her next move will hit double, counting a queued event double but
        /// not a queued skip.
        /// </summary>
        public bool NextIsBig => !Over && !skipNext && Round < Rounds && (moves[Round].big || doubleNext);

        /// <summary>Случай перед кругом.</summary>
        public EventData NextEvent()
        {
            // The event fires at most once, only when Round equals eventRound; since NextHerTurn
            // increments Round, that is between two of her moves.
            if (Over || eventDone || Round != eventRound) return null;
            eventDone = true;
            var events = Run.db.events.Where(e => e != null).ToList();
            var e = events[UnityEngine.Random.Range(0, events.Count)];
            switch (e.kind)
            {
                case EventKind.Relation: Run.ChangeRelation(e.amount); break;
                case EventKind.SkipHer: skipNext = true; break;
                case EventKind.NewHand: Redraw(); break;
                case EventKind.ChangeWant:
                    // A new suit other than the current one is chosen at random.
                    var suits = Names.AllSuits.Where(s => s != Want).ToList();
                    Want = suits[UnityEngine.Random.Range(0, suits.Count)];
                    break;
                case EventKind.BadCards: AddBadCards(e.amount); break;
                case EventKind.DoubleNext: doubleNext = true; break;
            }
            if (Run.IsOver) Over = true;
            return e;
        }

        /// <summary>Кончился твой ход — очередь дошла до нее, и она бьет.</summary>
        public HerTurn NextHerTurn()
        {
            // Returns null while the player still has to act, once the fight is over, or when no
            // moves remain.
            if (Over || WaitingForCard || Round >= Rounds) return null;
            var m = moves[Round++];
            HerTurn t = new() { line = m.line };
            if (skipNext)
            {
                // A skip also uses up a pending double, so the doubled move is lost with it.
                skipNext = doubleNext = false;
                t.skipped = true;
                LastHit = 0;
            }
            else
            {
                t.big = m.big || doubleNext;
                doubleNext = false;
                // Example: a scaled hit of 10 on a big move gives 20; in round 1 with
                // firstHitDelta -5 it becomes 15; a raised shield then gives Half(15) = 10.
                int hit = Run.ScaleHit(m.hit) * (t.big ? 2 : 1);
                // Round is already incremented, so 1 here means her first move.
                if (Round == 1) hit = Mathf.Max(0, hit + firstHitDelta);
                if (halveNext)
                {
                    hit = Half(hit);
                    halveNext = false;
                    t.softened = true;
                }
                Run.ChangeRelation(-hit);
                LastHit = t.hit = hit;
                // Her wanted suit changes only if the move names one, it differs, and the player
                // has not locked Want this round.
                if (m.want != Suit.None && !wantLocked && m.want != Want)
                {
                    Want = m.want;
                    t.wantChanged = true;
                }
                t.badCards = AddBadCards(m.badCards);
                t.timed = m.timed;
            }
            // The lock lasts exactly one of her turns, skipped or not.
            wantLocked = false;

            if (Run.IsOver) Over = true;
            else
            {
                // The hand is refilled only if the run is still going; the bonus or bad start card
                // goes in after the refill.
                Refill();
                if (startCard != null)
                {
                    Hand.Add(startCard);
                    startCard = null;
                }
                WaitingForCard = true;
            }
            return t;
        }

        private bool Draw()
        {
            // When the pile is empty the discard is shuffled back in; if both are empty Draw
            // returns false, which stops Refill early.
            if (DrawPile.Count == 0)
            {
                if (Discard.Count == 0) return false;
                DrawPile.AddRange(Discard.OrderBy(_ => UnityEngine.Random.value));
                Discard.Clear();
            }
            Hand.Add(DrawPile[DrawPile.Count - 1]);
            DrawPile.RemoveAt(DrawPile.Count - 1);
            return true;
        }

        private void Refill()
        {
            while (Hand.Count < handSize && Draw()) { }
        }

        /// <summary>
        /// Temporary cards vanish; a single-use card leaves the run deck for good, but only when
        /// played; everything else goes to the discard.
        /// </summary>
        private void Leave(CardData card, bool played)
        {
            Hand.Remove(card);
            if (card.temporary) return;
            if (played && card.singleUse) Run.deck.Remove(card);
            else Discard.Add(card);
        }

        private void Redraw()
        {
            foreach (var c in Hand.ToList()) Leave(c, false);
            Refill();
        }

        /// <summary>
        /// Reminder cards come from the database, not the deck, and are added only while the hand
        /// is below maxHand, so the return value can be less than count.
        /// </summary>
        private int AddBadCards(int count)
        {
            var bad = Run.db.reminderCards.Where(c => c != null).ToList();
            int added = 0;
            for (int i = 0; i < count && bad.Count > 0 && Hand.Count < B.maxHand; i++)
            {
                Hand.Add(bad[UnityEngine.Random.Range(0, bad.Count)]);
                added++;
            }
            return added;
        }

        /// <summary>Скинуть руку и набрать заново — один раз за ссору.</summary>
        public bool Rethink()
        {
            // Allowed only on the player's turn and while rethinks remain; discarded single-use
            // cards stay in the deck because Leave gets played = false.
            if (Over || !WaitingForCard || RethinkUsed) return false;
            RethinksLeft--;
            Redraw();
            return true;
        }

        /// <summary>
        /// With knownOnly the hint uses only revealed traits, so Score never hints at hidden likes
        /// or dislikes.
        /// </summary>
        private IEnumerable<CardReaction> Reactions(CardData card, bool knownOnly) => Run.Dossier
            .Where(t => !knownOnly || Run.IsKnown(t))
            .SelectMany(t => t.reactions)
            .Where(r => r.Matches(card));

        /// <summary>
        /// Half rounded to a multiple of 5: 15 gives 10, 24 gives 10, 25 gives 15, 3 gives 0.
        /// </summary>
        private static int Half(int v) => (v + 5) / 10 * 5;

        public CardRating Rate(CardData card, bool knownOnly)
        {
            CardRating r = new() { value = card.value };
            // Bad or non-positive cards keep their raw value with no flags set.
            if (card.bad || card.value <= 0) return r;

            var reactions = Reactions(card, knownOnly).ToList();
            if (reactions.Any(x => !x.like)) // неприязнь сильнее симпатии
            {
                r.blocked = true;
                r.value = 0;
                return r;
            }
            // An off-suit card has its base halved; a card or Want with no suit is neither matched
            // nor halved.
            if (card.suit != Suit.None && Want != Suit.None)
            {
                if (card.suit == Want) r.matched = true;
                else
                {
                    r.half = true;
                    r.value = Half(card.value);
                }
            }
            r.liked = reactions.Any(x => x.like);
            int bonus = (r.liked ? B.likeBonus : 0) + (Run.character.passive != null ? Run.character.passive.Bonus(card) : 0);
            r.value += bonus;
            // full ignores the off-suit halving. Example: base 20 off-suit gives 10, plus a like
            // bonus of 5 gives value 15 and full 25.
            r.full = card.value + bonus;
            // A card of the same suit as the last one played is halved again, so in the example
            // Half(15) = 10.
            if (card.suit != Suit.None && card.suit == LastSuit)
            {
                r.tired = true;
                r.value = Half(r.value);
            }
            // The doubler applies only to a positive value; the doubled rating later uses it up in
            // Play.
            if (doubleMine && r.value > 0)
            {
                r.value *= 2;
                r.full *= 2;
                r.doubled = true;
            }
            return r;
        }

        /// <summary>Что карта дает прямо сейчас — без случайности, для подсказки.</summary>
        public int Score(CardData card)
        {
            // Rated with known traits only; the actions below replace this with their own
            // estimate.
            int play = Rate(card, true).value;
            return card.action switch
            {
                CardAction.Reverse => LastHit,
                CardAction.Skip => Round < Rounds ? Run.ScaleHit(moves[Round].hit) * (NextIsBig ? 2 : 1) : 0,
                CardAction.Wild => 5,
                CardAction.Cleanse => 5 * Hand.Count(c => c.bad),
                CardAction.Risk or CardAction.Bluff => (play + card.failValue) / 2, // средний исход
                _ => play,
            };
        }

        /// <summary>null — ход не сложился: карта осталась в руке.</summary>
        public PlayResult Play(CardData card)
        {
            // On a rejected play no state changes; otherwise the player's turn ends here even if
            // the card has no effect.
            if (Over || !WaitingForCard || !Hand.Contains(card)) return null;
            WaitingForCard = false;
            PlayResult r = new() { card = card };

            int value;
            if (!card.bad)
            {
                // Every trait that reacts to the card is revealed, and the first non-empty
                // reaction line becomes her reply.
                foreach (var t in Run.traits.Where(t => t.reactions.Any(x => x.Matches(card))))
                    if (Run.Reveal(t)) r.revealed.Add(t);
                r.reaction = Reactions(card, false).Select(x => x.line).FirstOrDefault(l => !string.IsNullOrEmpty(l));
            }

            r.rating = Rate(card, false);
            value = r.rating.value;
            // Her complaint about a repeated suit replaces any trait reaction line.
            if (r.rating.tired)
                r.reaction = TiredLine(card.suit);
            // Set after rating, so the tired check compares against the previous card; bad cards
            // reset the streak.
            LastSuit = card.bad ? Suit.None : card.suit;

            switch (card.action)
            {
                case CardAction.Risk:
                case CardAction.Bluff:
                    // A blocked card is not rolled and keeps its value of 0; a failed roll
                    // replaces the value with failValue.
                    if (!r.rating.blocked)
                    {
                        r.rolled = true;
                        r.success = UnityEngine.Random.value < B.riskChance;
                        if (!r.success) value = card.failValue;
                    }
                    break;
                case CardAction.Reverse:
                    // Reverse ignores the rating and returns her last hit, doubled by the doubler
                    // if it is positive.
                    value = LastHit;
                    if (doubleMine && value > 0) { value *= 2; r.doubled = true; }
                    break;
                case CardAction.Skip:
                    if (Round < Rounds) skipNext = r.skipQueued = true;
                    break;
                case CardAction.Wild:
                    // The wanted suit becomes the hand's strongest suit, not counting this card,
                    // and is locked against her next move.
                    var best = BestSuit(card);
                    if (best != Suit.None)
                    {
                        r.wantChanged = best != Want;
                        Want = best;
                        wantLocked = true;
                    }
                    break;
                case CardAction.Cleanse:
                    // The other bad cards are dropped without drawing replacements.
                    foreach (var c in Hand.Where(c => c.bad && c != card).ToList())
                    {
                        Leave(c, false);
                        r.cleansed++; // без добора
                    }
                    break;
            }
            if (r.rating.doubled) r.doubled = true;
            // The doubler is kept if nothing was doubled, for example when the value was 0 or
            // below.
            if (r.doubled) doubleMine = false; // удвоитель сработал — сгорел

            r.value = value;
            Run.ChangeRelation(value);
            Leave(card, true);
            // The fight also ends once her last move has been answered.
            if (Run.IsOver || Round >= Rounds) Over = true;
            return r;
        }

        /// <summary>Можно ли сейчас: не впустую и не повторно.</summary>
        public bool CanUse(PocketItemData item)
        {
            // Each rule below blocks an item whose use would have no effect or repeat an active
            // one.
            if (item == null || Over || !Run.pocket.Contains(item)) return false;
            switch (item.kind)
            {
                case PocketKind.Shield: return !halveNext && Round < Rounds;
                case PocketKind.Draw: return Hand.Count < B.maxHand && DrawPile.Count + Discard.Count > 0;
                case PocketKind.Cleanse: return Hand.Any(c => c.bad);
                case PocketKind.DoubleCard: return !doubleMine;
                case PocketKind.Reveal: return Run.traits.Any(t => !Run.IsKnown(t));
                case PocketKind.ChangeWant:
                    var s = BestSuit(null);
                    return s != Suit.None && s != Want;
                default: return true;
            }
        }

        /// <summary>null — предмет сейчас не применить.</summary>
        public ItemResult UseItem(PocketItemData item)
        {
            if (!CanUse(item)) return null;
            // The item is removed from the pocket before its effect is applied.
            Run.pocket.Remove(item);
            ItemResult r = new() { item = item };
            switch (item.kind)
            {
                case PocketKind.Relation:
                    r.value = Run.ChangeRelation(item.amount);
                    break;
                case PocketKind.Shield:
                    halveNext = true;
                    break;
                case PocketKind.Draw:
                    // Draws up to amount cards, stopping at maxHand or when the pile and discard
                    // are both empty.
                    for (int i = 0; i < item.amount && Hand.Count < B.maxHand && Draw(); i++) r.drawn++;
                    break;
                case PocketKind.Cleanse:
                    foreach (var c in Hand.Where(c => c.bad).ToList())
                    {
                        Leave(c, false);
                        r.cleansed++;
                    }
                    // The hand is refilled only during the player's turn; otherwise NextHerTurn
                    // refills it later.
                    if (WaitingForCard) Refill();
                    break;
                case PocketKind.DoubleCard:
                    doubleMine = true;
                    break;
                case PocketKind.Reveal:
                    var left = Run.traits.Where(t => !Run.IsKnown(t)).ToList();
                    // CanUse has already checked that at least one trait is unknown, so the list
                    // is not empty.
                    r.revealed = left[UnityEngine.Random.Range(0, left.Count)];
                    Run.Reveal(r.revealed);
                    break;
                case PocketKind.ChangeWant:
                    Want = BestSuit(null);
                    r.wantChanged = true;
                    wantLocked = true;
                    break;
            }
            return r;
        }

        public void Pass()
        {
            if (!WaitingForCard) return;
            WaitingForCard = false;
            // Passing on the last move ends the fight.
            if (Round >= Rounds) Over = true;
        }

        /// <summary>
        /// Suits are ranked by the total value of their good cards in the hand; OrderByDescending
        /// is stable, so on a tie the suit met first in the hand wins.
        /// </summary>
        private Suit BestSuit(CardData except) => Hand.Where(c => c != except && !c.bad && c.suit != Suit.None)
            .GroupBy(c => c.suit).OrderByDescending(g => g.Sum(c => c.value)).Select(g => g.Key).FirstOrDefault();
    }
}
