using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>
    /// Общие данные между экранами. Забег — в памяти.
    /// </summary>
    public static class GameSession
    {
        public static GameDatabase Db => GameDatabase.Instance;

        public static RunState Run { get; private set; }
        public static CharacterData PendingCharacter;

        public static RunState StartRun(CharacterData character, GirlData girl)
        {
            PendingCharacter = character;
            // Replaces any earlier run; nothing from a previous run carries over.
            Run = new RunState(character, girl, Db);
            return Run;
        }

        /// <summary>Первый запуск: фиксированная ссора без боссов и событий.</summary>
        public static RunState StartTutorial()
        {
            // Falls back to the first girl; both lists must be non-empty.
            var girl = Db.tutorialGirl != null ? Db.tutorialGirl : Db.girls[0];
            Run = new RunState(Db.characters[0], girl, Db);
            Run.SetupTutorial();
            return Run;
        }
    }
}
