using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LoversQuarrel
{
	/// <summary>
	/// Relation points between the couple. Empty -> she leaves, the run is over.
	/// </summary>
	public class RunState
	{
		public int relation;
		public int money;
		public int day = 1;
		public int earnedToday;
		public string girlName;

		public readonly CharacterData character;
		public readonly GirlData girl;
		public readonly BalanceData balance;
		public readonly GameDatabase db;

		public readonly List<CardData> deck = new List<CardData>(); // permanent cards
		public readonly Dictionary<string, int> items = new Dictionary<string, int>(); // consumables
		public readonly List<PocketItemData> pocket = new List<PocketItemData>(); // what fits in the bag
		public readonly List<TraitData> traits = new List<TraitData>(); // her dossier
		readonly HashSet<TraitData> knownTraits = new HashSet<TraitData>();

		public WorkGameData todayWork;
		WorkGameData lastWork;
		public int starsToday;
		public EveningEffectData eveningEffect;
		EveningEffectData lastEffect;
		public QuarrelData quarrel;
		QuarrelData lastQuarrel;
		public bool tutorial;
		public bool won;

		/// <summary>Products the chef brings home today: the set for one random dish from his shop,
		/// plus more per star.</summary>
		public readonly Dictionary<ItemData, int> broughtToday = new Dictionary<ItemData, int>();

		/// <summary>
		/// Counts as full at or above pocketSize, so a bag filled past the limit still reports
		/// full.
		/// </summary>
		public bool PocketFull => pocket.Count >= balance.pocketSize;

		public RunState(CharacterData character, GirlData girl, GameDatabase db)
		{
			this.character = character;
			this.girl = girl;
			this.db = db;
			balance = db.balance;

			relation = balance.startRelation;
			money = character.startMoney;
			// Null slots in the starter deck are dropped; the same filter is used throughout for
			// asset lists.
			deck.AddRange(character.starterDeck.Where(c => c != null));
			// Must come after balance is set, since rolling reads traitsPerRun and
			// traitsKnownAtStart.
			RollGirl();
		}

		/// <summary>The guided first battle: the tutorial's own relation, deck, bag, dossier
		/// (all of it known) and quarrel.</summary>
		public void SetupTutorial()
		{
			tutorial = true;
			relation = db.tutorialRelation;
			deck.Clear();
			deck.AddRange(db.tutorialDeck.Where(c => c != null));
			pocket.Clear();
			pocket.AddRange(db.tutorialPocket.Where(p => p != null));
			traits.Clear();
			knownTraits.Clear();
			traits.AddRange(db.tutorialTraits.Where(t => t != null));
			foreach (var t in traits) knownTraits.Add(t);
			quarrel = db.tutorialQuarrel;
		}

		void RollGirl()
		{
			// With no names listed, she keeps her displayName. Random.Range with ints excludes the
			// upper bound, so every index is reachable.
			girlName = girl.names.Count > 0 ? girl.names[UnityEngine.Random.Range(0, girl.names.Count)] : girl.displayName;

			// A random handful from the database's pool, skipping any that conflict
			// with her own traits or with those already rolled.
			foreach (var t in db.traits.Where(t => t != null).OrderBy(_ => UnityEngine.Random.value))
			{
				// Checked before adding, so at most traitsPerRun are rolled. Fewer are rolled when
				// the pool is small or too many traits clash.
				if (traits.Count >= balance.traitsPerRun) break;
				// Conflicts are checked against her own traits and the ones already rolled. The
				// shuffle order therefore decides which of two clashing traits survives.
				bool clashes = girl.traits.Concat(traits).Any(x => x != null && x.ConflictsWith(t));
				if (!clashes) traits.Add(t);
			}
			// The first traitsKnownAtStart of the rolled traits start known. Take stops at the
			// list's end if fewer were rolled.
			foreach (var t in traits.Take(balance.traitsKnownAtStart)) knownTraits.Add(t);
		}

		/// <summary>
		/// A zero bossEveryDays turns bosses off and also keeps the modulo from dividing by zero.
		/// With 5, bosses come on days 5, 10, 15.
		/// </summary>
		public bool IsBossDay => balance.bossEveryDays > 0 && day % balance.bossEveryDays == 0;
		public bool IsOver => relation <= 0;
		/// <summary>Survived her enough times to end the run in a win. daysToWin 0 — no win, just play on.</summary>
		public bool IsLastDay => balance.daysToWin > 0 && day >= balance.daysToWin;
		/// <summary>
		/// Days start at 1, so this is 0 on the first day.
		/// </summary>
		public int DaysSurvived => day - 1;

		/// <summary>+5 every few days: she only gets nastier as she digs her heels in.</summary>
		public int ScaleHit(int hit) => hit > 0 ? hit + girl.hitBonus + 5 * ((day - 1) / girl.daysPerStep) : 0;

		/// <summary>Applies a change of relation and clamps it. Returns what actually stuck.</summary>
		public int ChangeRelation(int delta)
		{
			int before = relation;
			// Clamped to 0..maxRelation. With relation 95, max 100 and delta +10, the method
			// returns 5.
			relation = Mathf.Clamp(relation + delta, 0, balance.maxRelation);
			return relation - before;
		}

		/// <summary>Her whole dossier: her own traits first, then the rolled ones.</summary>
		public IEnumerable<TraitData> Dossier => girl.traits.Where(t => t != null).Concat(traits);
		/// <summary>
		/// Her own traits always count as known. Reveal is true only for a newly learned rolled
		/// trait, because HashSet.Add returns false for one already known.
		/// </summary>
		public bool IsKnown(TraitData t) => girl.traits.Contains(t) || knownTraits.Contains(t);
		/// <summary>Fresh facts only: her own traits are always known.</summary>
		public bool Reveal(TraitData t) => !girl.traits.Contains(t) && knownTraits.Add(t);

		/// <summary>Today's work: a random one from his own list, not yesterday's when there is a choice.</summary>
		public WorkGameData PickWork()
		{
			var pool = character.works.Where(w => w != null).ToList();
			// Yesterday's work is removed only while another choice remains; removing a null
			// lastWork changes nothing.
			if (pool.Count > 1) pool.Remove(lastWork);
			todayWork = pool.Count > 0 ? pool[UnityEngine.Random.Range(0, pool.Count)] : null;
			return todayWork;
		}

		/// <summary>
		/// Stars must be set before BringProducts, which brings productsPerStar extra items per
		/// star.
		/// </summary>
		public void FinishWork(int earned)
		{
			money += earned;
			earnedToday = earned;
			starsToday = todayWork != null ? todayWork.Stars(earned) : 0;
			BringProducts();

			// Good work brings a bonus for the evening, bad work a penalty.
			List<EveningEffectData> pool = null;
			// The buff check runs first. Star counts between the two thresholds get no evening
			// effect.
			if (starsToday >= balance.starsForBuff) pool = db.buffs;
			else if (starsToday <= balance.starsForDebuff) pool = db.debuffs;

			// Cleared before the early returns so no effect carries over from an earlier day.
			eveningEffect = null;
			if (pool == null) return;
			var all = pool.Where(e => e != null && (e.kind != EveningKind.Comfort || relation <= balance.comfortBelow)).ToList();
			if (all.Count == 0) return;

			// Comfort only comes when relations are low enough, and then it is chosen
			// unless it was yesterday's; otherwise yesterday's effect is avoided.
			var comfort = all.FirstOrDefault(e => e.kind == EveningKind.Comfort);
			// Only the first Comfort in the pool is ever forced.
			if (comfort != null && comfort != lastEffect) all = new List<EveningEffectData> { comfort };
			else if (all.Count > 1) all.Remove(lastEffect);

			eveningEffect = all[UnityEngine.Random.Range(0, all.Count)];
		}

		/// <summary>
		/// Returns null, and clears quarrel, when no quarrel fits.
		/// </summary>
		public QuarrelData PickQuarrel()
		{
			// Boss days draw from her bosses; other days from her quarrels,
			// the serious ones only from eliteFromDay on, avoiding yesterday's.
			List<QuarrelData> pool;
			// A boss day whose bosses list holds only nulls falls back to ordinary quarrels.
			if (IsBossDay && girl.bosses.Any(b => b != null))
				pool = girl.bosses.Where(b => b != null).ToList();
			else
			{
				pool = girl.quarrels.Where(q => q != null && (q.tier != QuarrelTier.Elite || day >= balance.eliteFromDay)).ToList();
				if (pool.Count > 1) pool.Remove(lastQuarrel);
			}
			quarrel = pool.Count > 0 ? pool[UnityEngine.Random.Range(0, pool.Count)] : null;
			return quarrel;
		}

		public void NextDay()
		{
			day++;
			// Today's choices are kept as "last" before clearing, so the next picks can avoid
			// repeats.
			lastQuarrel = quarrel;
			quarrel = null;
			lastWork = todayWork;
			todayWork = null;
			earnedToday = 0;
			starsToday = 0;
			lastEffect = eveningEffect;
			eveningEffect = null;
		}

		void BringProducts()
		{
			// Cleared for every character, so a non-chef always shows nothing brought.
			broughtToday.Clear();
			if (!(character.shop is ChefShopData chef)) return;
			var recipes = chef.recipes.Where(r => r.dish != null && r.ingredients.Any(g => g.item != null)).ToList();
			if (recipes.Count == 0) return;
			foreach (var g in recipes[UnityEngine.Random.Range(0, recipes.Count)].ingredients.Where(g => g.item != null)) Bring(g.item, g.count);
			var pack = recipes.SelectMany(r => r.ingredients).Select(g => g.item).Where(i => i != null).Distinct().ToList();
			// The pack can't be empty, since every kept recipe has a non-null ingredient. With 3
			// stars and productsPerStar 1, three extra single items are drawn, and they may
			// repeat.
			for (int i = 0; i < starsToday * balance.productsPerStar; i++) Bring(pack[UnityEngine.Random.Range(0, pack.Count)], 1);
		}

		void Bring(ItemData item, int n)
		{
			AddItem(item, n);
			// Accumulates, because the same item can come from the dish set and again from star
			// draws.
			broughtToday[item] = broughtToday.TryGetValue(item, out int old) ? old + n : n;
		}

		/// <summary>
		/// Counts are keyed by item id, so two assets sharing an id share one count.
		/// </summary>
		public int ItemCount(ItemData item) => item != null && items.TryGetValue(item.id, out int n) ? n : 0;

		public void AddItem(ItemData item, int n)
		{
			if (item == null) return;
			// Floored at 0: removing more than is held leaves 0, not a debt.
			items[item.id] = Mathf.Max(0, ItemCount(item) + n);
		}

		/// <summary>A single-use copy of the card for this run; the asset itself stays as it is.</summary>
		public static CardData SingleUseCopy(CardData card)
		{
			// Null and already single-use cards come back as they are, without a copy.
			if (card == null || card.singleUse) return card;
			var copy = UnityEngine.Object.Instantiate(card);
			// Instantiate appends "(Clone)" to the name; the original name is restored.
			copy.name = card.name;
			copy.singleUse = true;
			return copy;
		}
	}
}
