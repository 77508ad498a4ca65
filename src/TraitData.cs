/*
 * One dossier line: a titled trait with a hint and a list of card reactions. Summary() renders
 * them as icons with a bonus or blocked mark, and ConflictsWith() tells whether two traits react
 * to overlapping cards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LoversQuarrel
{
    /// Строка из её досье: правило по картам.
    [CreateAssetMenu(menuName = "Милые бранятся/Строка досье (вкус)", fileName = "Trait")]
    public class TraitData : ScriptableObject
    {
        public string id;
        [Tooltip("Пара слов: «Любит поесть»")]
        public string title;
        [Tooltip("Её фраза-подсказка, пока вкус скрыт")]
        public string hint;

        public List<CardReaction> reactions = new List<CardReaction>();

        /// <summary>
        /// Liked reactions show the balance likeBonus when the database and its balance are loaded,
        /// else a plain +5; disliked ones show the blocked icon. Parts are joined with single
        /// spaces.
        /// </summary>
        public string Summary() => string.Join(" ", reactions.Select(r =>
            r.Icons() + (r.like
                ? $"+{(GameDatabase.Instance != null && GameDatabase.Instance.balance != null ? GameDatabase.Instance.balance.likeBonus : 5)}"
                : Names.Blocked)));

        /// <summary>
        /// True as soon as any pair shares a real suit or at least one tag bit; reactions with
        /// Suit.None and no tags never conflict.
        /// </summary>
        public bool ConflictsWith(TraitData other) => reactions.Any(a =>
            other.reactions.Any(b =>
                (a.suit != Suit.None && a.suit == b.suit) || (a.tags & b.tags) != 0));
    }

    /// Реакция на карты масти или с меткой.
    [System.Serializable]
    public class CardReaction
    {
        [Tooltip("Срабатывает на карты этой масти…")]
        public Suit suit;
        [Tooltip("…или на карты с любой из этих меток")]
        public CardTag tags;
        /// <summary>
        /// The tooltip's +5 is the fallback; Summary shows the balance likeBonus when available.
        /// </summary>
        [Tooltip("true — нравится (+5), false — не нравится (🚫)")]
        public bool like = true;
        [Tooltip("Что она говорит, когда это срабатывает")]
        public string line;

        /// <summary>
        /// Either the suit or any shared tag is enough; a reaction with Suit.None and no tags
        /// matches no card.
        /// </summary>
        public bool Matches(CardData card)
            => (suit != Suit.None && card.suit == suit) || (tags != 0 && (card.tags & tags) != 0);

        public string Icons() => Names.Icon(suit) + Names.Icons(tags);
    }
}
