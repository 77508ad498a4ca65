/*
 * Declares enums for quarrel tiers and for evening, speech-bubble, event and pocket kinds. None of
 * them gives explicit values, so each member's number is its declaration position, starting at
 * zero.
 */
using UnityEngine;

namespace LoversQuarrel
{
    public enum QuarrelTier { Normal, Elite, Boss }
    public enum EveningKind { WeakFirst, StrongFirst, BonusCard, BadCard,
                              Comfort, Relation, HandSize, ExtraRethink }
    public enum BubbleKind { Normal, Shout, Sad, Thought }
    public enum EventKind { Relation, SkipHer, NewHand, ChangeWant, BadCards, DoubleNext }
    public enum PocketKind { Relation, Shield, Draw, Cleanse, DoubleCard, Reveal, ChangeWant }
}
