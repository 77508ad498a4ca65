/*
 * Drives Fight by hand through small quarrels built in code: each test builds a run, a short deck
 * and a list of her moves with the Make helpers, then alternates NextHerTurn with an answer such
 * as Play, Pass, UseItem or Rethink. Her move comes first, and Play and NextHerTurn give null when
 * called out of that order. Results are read from Rate (the full rating, with its blocked flag and
 * full best case), from Score (the hint shown to the player) and from the result objects that
 * Play, UseItem and NextHerTurn return. Relation is read straight off the run, and the traces show
 * it starting at 100.
 */
using System.Linq;
using Xunit;
using static LoversQuarrel.Tests.Make;

namespace LoversQuarrel.Tests
{
    /// <summary>Fight's rules on small decks and quarrels built in code.</summary>
    public class FightTests : Play
    {
        /// <summary>
        /// A girl whose only trait is built from r. Passing Like(..., like: false) makes that trait
        /// a dislike.
        /// </summary>
        static GirlData Likes(CardReaction r) => Asset<GirlData>(g => g.traits.Add(Trait(r)));

        /// <summary>
        /// The item must sit in run.pocket for CanUse and UseItem to accept it. Once spent it
        /// leaves the pocket, so a second UseItem on it gives null, as the ice checks further down
        /// show.
        /// </summary>
        static PocketItemData Give(RunState run, PocketKind kind, int amount = 0)
        {
            var item = Pocket(kind, amount);
            run.pocket.Add(item);
            return item;
        }

        /// <summary>
        /// A suitless bad card worth -10 that is also temporary. The tests add it to the database's
        /// reminder cards so that her badCards moves deal it, and being temporary it vanishes after
        /// play instead of reaching the discard pile.
        /// </summary>
        static CardData Bad() => Card(Suit.None, -10, bad: true, temporary: true);

        [Fact]
        public void RateHalvesOffWantCardsThenAddsTheLikeAndHeroBonuses()
        {
            var hero = Asset<CharacterData>(h => h.passive = Asset<SuitBonusPassive>(p => p.suit = Suit.Food));
            var f = Fight(Run(hero: hero, girl: Likes(Like(tags: CardTag.Flowers))), new[] { Card(Suit.Care, 10) },
                Move(want: Suit.Apology), Move());
            // Her first move sets her want to Apology, and every rating below is measured against
            // it. For example, the hero's Food passive adds 5 after the off-want halving, so Food
            // 20 → 10 → 15.
            f.NextHerTurn();
            Assert.Equal(20, f.Rate(Card(Suit.Apology, 20), false).value);
            Assert.Equal(10, f.Rate(Card(Suit.Humor, 20), false).value);
            Assert.Equal(15, f.Rate(Card(Suit.Humor, 25), false).value); // Half(25): down to a multiple of 5
            var liked = f.Rate(Card(Suit.Humor, 20, CardTag.Flowers), false);
            Assert.Equal(15, liked.value); // 10 off-want, +5 liked
            Assert.Equal(25, liked.full); // the best case skips the halving
            Assert.Equal(15, f.Rate(Card(Suit.Food, 20), false).value); // the hero's Food +5
            Assert.Equal(20, f.Rate(Card(Suit.None, 20), false).value); // a suitless card ignores her want
        }

        [Fact]
        public void ARepeatedSuitIsHalvedAndTheDoublerWaitsForAPositiveCard()
        {
            var run = Run(girl: Likes(Like(tags: CardTag.Flowers)));
            CardData joke = Card(Suit.Humor, 10), flowers = Card(Suit.Humor, 20, CardTag.Flowers),
                bad = Card(Suit.Humor, -10, CardTag.Flowers, bad: true);
            var f = Fight(run, new[] { joke, flowers, bad }, Move(want: Suit.Apology), Move(), Move());
            f.NextHerTurn();
            f.Play(joke);
            Assert.Equal(10, f.Rate(flowers, false).value); // off-want 10, liked 15, repeated Half(15) = 10
            // The doubler applies after the repeat halving, so the liked Flowers card goes 10 →
            // 20.
            f.UseItem(Give(run, PocketKind.DoubleCard));
            Assert.Equal(20, f.Rate(flowers, false).value);
            Assert.Equal(-10, f.Rate(bad, false).value); // bad: raw value, no like, repeat or doubling

            // Because the bad card is played against her second move, neither the Humor streak nor
            // the armed doubler is used up. The flowers card is therefore doubled on her third
            // move.
            f.NextHerTurn();
            Assert.Equal(-10, f.Play(bad).value);
            Assert.True(f.DoubleUp); // only a doubled positive value spends the doubler
            Assert.Equal(Suit.None, f.LastSuit); // a bad card breaks the streak
            f.NextHerTurn();
            Assert.Equal(30, f.Play(flowers).value); // 15, no longer tired, doubled
            Assert.False(f.DoubleUp);
        }

        [Fact]
        public void AHiddenDislikeBlocksALikedCardButHintsDoNotGiveItAway()
        {
            var db = Db();
            // With no traits known at the start, the hint cannot see the dislike, yet Rate already
            // marks the card blocked.
            db.balance.traitsKnownAtStart = 0;
            var dislike = Trait(Like(tags: CardTag.Cheap, like: false, line: "Фу, дёшево"));
            db.traits.Add(dislike);
            var run = Run(db, girl: Likes(Like(Suit.Humor)));
            var cheapJoke = Card(Suit.Humor, 20, CardTag.Cheap);
            var f = Fight(run, new[] { cheapJoke }, Move(), Move());
            f.NextHerTurn();
            Assert.Equal(25, f.Score(cheapJoke)); // the hint rates by known traits only
            Assert.True(f.Rate(cheapJoke, false).blocked);

            f.UseItem(Give(run, PocketKind.DoubleCard));
            // The armed doubler gives nothing to a blocked card. The play reveals the trait that
            // blocked it and answers with that trait's line.
            var r = f.Play(cheapJoke);
            Assert.Equal(0, r.value);
            Assert.Equal(new[] { dislike }, r.revealed);
            Assert.Equal("Фу, дёшево", r.reaction);
            Assert.True(f.DoubleUp); // a blocked card leaves the doubler armed
        }

        [Fact]
        public void ReverseReturnsHerLastHitAndSkipEatsHerNextMove()
        {
            var run = Run();
            CardData reverse = Card(Suit.None, 0, action: CardAction.Reverse), skip = Card(Suit.None, 0, action: CardAction.Skip);
            var f = Fight(run, new[] { reverse, skip }, Move(20), Move(15), Move(10, big: true), Move(10));
            f.NextHerTurn(); // 100 → 80
            Assert.Equal(20, f.Score(reverse));
            Assert.Equal(20, f.Play(reverse).value);
            Assert.Equal(100, run.relation);

            f.NextHerTurn(); // 100 → 85; her next move is big
            Assert.Equal(20, f.Score(skip));
            Assert.True(f.Play(skip).skipQueued);
            // Her big third move is the one the skip will eat, so NextIsBig no longer reports a
            // big move to come.
            Assert.False(f.NextIsBig);
            var skipped = f.NextHerTurn();
            Assert.True(skipped.skipped);
            Assert.Equal(85, run.relation);
            // The relation stays at 85 because the skipped move made no hit, which leaves Reverse
            // nothing to give back.
            Assert.Equal(0, f.Play(reverse).value); // nothing to return after a skipped move

            // The fourth move is her last one. It brings the relation to 75, the skip finds no
            // later move to eat, and answering it ends the fight.
            f.NextHerTurn(); // her last move: nothing left to skip
            Assert.False(f.Play(skip).skipQueued);
            Assert.True(f.Over);
        }

        [Fact]
        public void WildTurnsHerWantToTheHandsStrongestSuitForOneOfHerMoves()
        {
            var wild = Card(Suit.None, 0, action: CardAction.Wild);
            var f = Fight(Run(), new[] { wild, Card(Suit.Humor, 10), Card(Suit.Humor, 10), Card(Suit.Food, 15), Card(Suit.Apology, 5) },
                Move(want: Suit.Apology), Move(want: Suit.Care), Move(want: Suit.Care));
            f.NextHerTurn();
            Assert.Equal(5, f.Score(wild));
            Assert.True(f.Play(wild).wantChanged);
            Assert.Equal(Suit.Humor, f.Want); // 10 + 10 Humor beats 15 Food
            // Her second move's Care want is overridden by the locked Humor, so wantChanged stays
            // false. Pass answers that move, and her third move brings Care back.
            Assert.False(f.NextHerTurn().wantChanged); // her next move keeps the chosen want
            f.Pass();
            f.NextHerTurn();
            Assert.Equal(Suit.Care, f.Want); // the lock lasted one move
        }

        [Fact]
        public void CleanseDropsTheBadCardsWithoutARefill()
        {
            var db = Db();
            db.reminderCards.Add(Bad());
            var run = Run(db);
            var cleanse = Card(Suit.None, 0, action: CardAction.Cleanse);
            var f = Fight(run, new[] { Card(Suit.Care, 10), Card(Suit.Care, 15), Card(Suit.Gift, 10), Card(Suit.Gift, 15) },
                Move(badCards: 2), Move());
            run.eveningEffect = Asset<EveningEffectData>(e => { e.kind = EveningKind.BonusCard; e.card = cleanse; });
            f.ApplyEveningEffect();
            f.NextHerTurn(); // two reminders, three cards up to 5, then the evening's card
            Assert.Equal(6, f.Hand.Count);
            // Unlike the pocket Cleanse in the draw test, the card does not refill the hand. The
            // trace is 6 cards, minus the played card and the 2 reminders, leaving 3. One of the
            // four deck cards is still in the draw pile.
            Assert.Equal(10, f.Score(cleanse));
            Assert.Equal(2, f.Play(cleanse).cleansed);
            Assert.Equal(3, f.Hand.Count);
            Assert.Single(f.DrawPile);
            Assert.Equal(new[] { cleanse }, f.Discard); // reminders are temporary: they vanish
        }

        [Fact]
        public void RiskAndBluffPayOnSuccessAndFallToTheirFailValueOtherwise()
        {
            var run = Run(girl: Likes(Like(tags: CardTag.Cheap, like: false)));
            CardData risk = Card(Suit.Humor, 20, action: CardAction.Risk), bluff = Card(Suit.Gift, 20, action: CardAction.Bluff),
                cheap = Card(Suit.Care, 20, CardTag.Cheap, CardAction.Risk);
            risk.failValue = cheap.failValue = -10;
            bluff.failValue = -5;
            var f = Fight(run, new[] { risk, bluff, cheap }, Move(), Move(), Move());
            f.NextHerTurn();
            Assert.Equal(5, f.Score(risk)); // (20 − 10) / 2
            // A riskChance of 2 or 0 fixes the outcome of every roll, so the test does not depend
            // on chance.
            run.balance.riskChance = 2; // every roll succeeds
            var won = f.Play(risk);
            Assert.True(won.rolled && won.success);
            Assert.Equal(20, won.value);

            f.NextHerTurn();
            run.balance.riskChance = 0; // every roll fails
            f.UseItem(Give(run, PocketKind.DoubleCard));
            Assert.Equal(-5, f.Play(bluff).value); // failValue replaces the doubled 40
            // A failed roll still spends the doubler, whereas the bad card in the streak test left
            // it armed.
            Assert.False(f.DoubleUp);

            f.NextHerTurn();
            var blocked = f.Play(cheap);
            // The dislike blocks the card before any roll is made, so its failValue of -10 never
            // applies.
            Assert.False(blocked.rolled);
            Assert.Equal(0, blocked.value);
        }

        [Fact]
        public void AShieldHalvesHerNextRealHitAndDoesNotStack()
        {
            var run = Run();
            PocketItemData shield = Give(run, PocketKind.Shield), spare = Give(run, PocketKind.Shield);
            var skip = Card(Suit.None, 0, action: CardAction.Skip);
            var f = Fight(run, new[] { skip }, Move(10), Move(30), Move(30));
            f.NextHerTurn(); // 90
            f.Play(skip);
            f.UseItem(shield);
            Assert.False(f.CanUse(spare)); // no stacking
            // Her second move, a hit of 30, is eaten by the skip, so the shield waits for her
            // third move, and 90 − 15 = 75.
            f.NextHerTurn();
            Assert.True(f.ShieldUp); // a skipped move leaves it up
            f.Pass();
            var soft = f.NextHerTurn();
            Assert.True(soft.softened);
            Assert.Equal(15, soft.hit); // Half(30)
            Assert.Equal(75, run.relation);
            Assert.False(f.ShieldUp);
            Assert.False(f.CanUse(spare)); // no move of hers left to soften
        }

        [Fact]
        public void DrawFillsUpToTheHandLimitAndCleanseRefillsTheHand()
        {
            var db = Db();
            db.balance.handSize = 3;
            db.balance.maxHand = 5;
            db.reminderCards.Add(Bad());
            var run = Run(db);
            PocketItemData broom = Give(run, PocketKind.Cleanse), broom2 = Give(run, PocketKind.Cleanse),
                notes = Give(run, PocketKind.Draw, 3), notes2 = Give(run, PocketKind.Draw, 1);
            var f = Fight(run, Enumerable.Range(1, 6).Select(i => Card(Suit.Care, 5 * i)).ToArray(), Move(badCards: 1), Move());
            // With handSize 3, the deal is one reminder plus two deck cards. The pocket Cleanse
            // removes the reminder and draws one card to get back to 3.
            f.NextHerTurn(); // a reminder and two cards
            Assert.Equal(1, f.UseItem(broom).cleansed);
            Assert.Equal(3, f.Hand.Count); // refilled to the hand size
            Assert.False(f.CanUse(broom2)); // nothing bad left
            Assert.Equal(2, f.UseItem(notes).drawn); // three asked, two fit under maxHand
            // Drawing 2 more brings the hand to 5, which is maxHand, so any further draw is
            // refused. One of the six deck cards is left undrawn.
            Assert.False(f.CanUse(notes2));
        }

        [Fact]
        public void PocketItemsAreSpentOnceAndRefusedWhenPointless()
        {
            var db = Db();
            db.balance.traitsKnownAtStart = 0;
            var secret = Trait(Like(Suit.Gift));
            db.traits.Add(secret);
            var run = Run(db);
            PocketItemData ice = Give(run, PocketKind.Relation, 10), candles = Give(run, PocketKind.DoubleCard),
                diary = Give(run, PocketKind.Reveal), remote = Give(run, PocketKind.ChangeWant);
            var f = Fight(run, new[] { Card(Suit.Food, 15), Card(Suit.Humor, 10), Card(Suit.Humor, 10), Card(Suit.Gift, 50, bad: true) },
                Move(5, Suit.Apology), Move());
            f.NextHerTurn(); // 95
            Assert.Equal(5, f.UseItem(ice).value); // +10 asked, clamped at 100
            Assert.Null(f.UseItem(ice)); // spent: no longer in the pocket
            // With the doubler already armed, another DoubleCard is refused instead of stacking.
            f.UseItem(candles);
            Assert.False(f.CanUse(Give(run, PocketKind.DoubleCard)));
            Assert.Same(secret, f.UseItem(diary).revealed);
            Assert.True(run.IsKnown(secret));
            Assert.False(f.CanUse(Give(run, PocketKind.Reveal))); // nothing left to learn
            // The remote can only switch her want from Apology to Humor because it picks the
            // strongest suit in hand. A second remote is refused once that suit is already what
            // she wants.
            Assert.True(f.UseItem(remote).wantChanged);
            Assert.Equal(Suit.Humor, f.Want); // 10 + 10 Humor over 15 Food; bad cards do not vote
            Assert.False(f.CanUse(Give(run, PocketKind.ChangeWant))); // she wants it already
        }

        [Fact]
        public void RethinkRedrawsTheHandOncePlusTheEveningsExtra()
        {
            var db = Db();
            db.reminderCards.Add(Bad());
            var run = Run(db);
            var dish = Card(Suit.Food, 20);
            dish.singleUse = true;
            var f = Fight(run, new[] { dish, Card(Suit.Care, 10), Card(Suit.Gift, 10), Card(Suit.Humor, 10) }, Move(badCards: 1), Move());
            // The evening's ExtraRethink of 1 adds a second redraw to the single one the fight
            // allows, so the third Rethink returns false.
            run.eveningEffect = Asset<EveningEffectData>(e => { e.kind = EveningKind.ExtraRethink; e.amount = 1; });
            f.ApplyEveningEffect();
            Assert.False(f.Rethink()); // not while she is speaking
            f.NextHerTurn();
            Assert.True(f.Rethink());
            // The redraw drops the temporary reminder, and the four deck cards are dealt again.
            Assert.Equal(4, f.Hand.Count); // the reminder is gone for good, the four come back
            Assert.Contains(dish, run.deck); // a single-use card dropped by a rethink stays
            Assert.True(f.Rethink());
            Assert.False(f.Rethink());
            f.Play(dish);
            Assert.DoesNotContain(dish, run.deck); // played, it leaves the run
            Assert.DoesNotContain(dish, f.Discard);
        }

        [Fact]
        public void HerMovesScaleDoubleWhenBigBringBadCardsUpToTheLimitAndCarryTheTimer()
        {
            var db = Db();
            db.balance.maxHand = 6;
            db.reminderCards.Add(Bad());
            var run = Run(db, girl: Asset<GirlData>(g => g.hitBonus = 5));
            var f = Fight(run, Enumerable.Range(0, 4).Select(_ => Card(Suit.Care, 10)).ToArray(),
                Move(10, Suit.Food, big: true, badCards: 3, timed: true), Move(10, badCards: 5));
            Assert.True(f.NextIsBig);
            var t = f.NextHerTurn();
            Assert.True(t.big && t.timed && t.wantChanged);
            // hitBonus 5 is added before the big move doubles the hit, and the timed and Food-want
            // flags come back on the turn result.
            Assert.Equal(30, t.hit); // (10 + 5) × 2
            Assert.Equal(3, t.badCards);
            Assert.Equal(5, f.Hand.Count); // three reminders, two cards up to the hand size
            f.Play(f.Hand.First(c => !c.bad));
            // One card played leaves four in hand, so only two of the five reminders fit under
            // maxHand 6. The second move is neither big nor timed, so it hits for 10 + 5 = 15.
            var t2 = f.NextHerTurn();
            Assert.Equal(2, t2.badCards); // five asked, two fit under maxHand
            Assert.False(t2.timed || t2.big);
            Assert.Equal(15, t2.hit);
        }

        [Fact]
        public void TheFightEndsOnTheAnswerToHerLastMoveOrWhenTheRelationRunsOut()
        {
            CardData card = Card(Suit.Care, 10);
            var f = Fight(Run(), new[] { card }, Move(), Move());
            Assert.Null(f.Play(card)); // she has not spoken yet
            f.NextHerTurn();
            // NextHerTurn gives null while her first move still waits for an answer, and Play of a
            // card not in hand gives null too.
            Assert.Null(f.NextHerTurn()); // she waits for the answer
            Assert.Null(f.Play(Card(Suit.Care, 10))); // not in hand
            f.Pass();
            Assert.False(f.Over);
            f.NextHerTurn();
            f.Play(card);
            Assert.True(f.Over);

            // With a single move of hers, passing on it answers her last move and ends the fight.
            var passed = Fight(Run(), new[] { card }, Move());
            passed.NextHerTurn();
            passed.Pass();
            Assert.True(passed.Over);

            var broken = Run();
            // Her hit of 20 takes the relation of 10 to nothing, so the fight ends on her move
            // before any card is dealt.
            broken.relation = 10;
            var lost = Fight(broken, new[] { card }, Move(20), Move());
            lost.NextHerTurn();
            Assert.True(lost.Over);
            Assert.Empty(lost.Hand); // no deal once she has left
        }
    }
}
