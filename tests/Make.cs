/*
 * Builds small ScriptableObject assets and plain data for tests, setting only the fields a caller
 * names. Asset underlies the other builders: it creates an instance, names it after its type and
 * applies an optional setter. Run and Fight combine these into a run state and a fight over a deck
 * the caller chooses.
 */
using System;
using UnityEngine;

namespace LoversQuarrel.Tests
{
    /// <summary>Small assets built in code, so the rule tests do not hang on the shipped data's numbers.</summary>
    static class Make
    {
        public static T Asset<T>(Action<T> set = null) where T : ScriptableObject
        {
            var a = ScriptableObject.CreateInstance<T>();
            // Every asset gets its type's name unless the setter overrides it, as Card, Pocket and
            // Item do.
            a.name = typeof(T).Name;
            set?.Invoke(a);
            return a;
        }

        public static CardData Card(Suit suit, int value, CardTag tags = 0, CardAction action = CardAction.None,
            bool bad = false, bool temporary = false) => Asset<CardData>(c =>
        {
            // Name and title join suit, value and action: Food, 20 and None give Food20None.
            c.name = c.title = $"{suit}{value}{action}";
            c.suit = suit; c.value = value; c.tags = tags; c.action = action; c.bad = bad; c.temporary = temporary;
        });

        public static CardReaction Like(Suit suit = Suit.None, CardTag tags = 0, bool like = true, string line = null) =>
            new CardReaction { suit = suit, tags = tags, like = like, line = line };

        public static TraitData Trait(params CardReaction[] reactions) => Asset<TraitData>(t => t.reactions.AddRange(reactions));

        public static PocketItemData Pocket(PocketKind kind, int amount = 0, int price = 20) =>
            Asset<PocketItemData>(p => { p.name = p.id = kind.ToString(); p.kind = kind; p.amount = amount; p.price = price; });

        public static ItemData Item(string id) => Asset<ItemData>(i => { i.name = i.id = i.title = id; i.emoji = id; });

        /// <summary>A database with the default balance and empty lists.</summary>
        public static GameDatabase Db() => Asset<GameDatabase>(d => d.balance = Asset<BalanceData>());

        public static RunState Run(GameDatabase db = null, CharacterData hero = null, GirlData girl = null) =>
            new RunState(hero ?? Asset<CharacterData>(), girl ?? Asset<GirlData>(), db ?? Db());

        public static HerMove Move(int hit = 10, Suit want = Suit.None, bool big = false, int badCards = 0, bool timed = false) =>
            new HerMove { line = "…", hit = hit, want = want, big = big, badCards = badCards, timed = timed };

        /// <summary>A fight over these moves with exactly these cards as the run's deck.</summary>
        public static Fight Fight(RunState run, CardData[] deck, params HerMove[] moves)
        {
            // The run's deck is replaced, not added to, so the fight works from exactly these
            // cards.
            run.deck.Clear();
            run.deck.AddRange(deck);
            return new Fight(run, Asset<QuarrelData>(q => q.moves.AddRange(moves)));
        }
    }
}
