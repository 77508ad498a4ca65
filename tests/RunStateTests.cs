/*
 * Checks RunState's rules on runs built from the Make helpers: relation clamping, hit scaling by
 * day, picks of work and quarrels, boss and elite days, rewards for finished work, evening effects
 * and the item store. Each test sets balance values on the database and fields on the run
 * directly, calls one method, then reads the state back. The expected numbers follow from the
 * values set just above each assertion.
 */
using System.Linq;
using Xunit;
using static LoversQuarrel.Tests.Make;

namespace LoversQuarrel.Tests
{
    /// <summary>RunState's rules on a run built from assets made in code.</summary>
    public class RunStateTests : Play
    {
        /// <summary>
        /// Thresholds 10, 20 and 30: a score of 9 earns no star, 15 one, 30 all three.
        /// </summary>
        static WorkGameData Work() => Asset<ChefServeData>(w => w.stars = new[] { 10, 20, 30 });

        [Fact]
        public void ChangeRelationClampsToTheScaleAndReturnsWhatStuck()
        {
            var run = Run();
            run.relation = 95;
            // 95 + 10 would be 105; the relation stops at 100, so only the 5 that was applied
            // comes back.
            Assert.Equal(5, run.ChangeRelation(10));
            Assert.Equal(100, run.relation);
            Assert.Equal(-30, run.ChangeRelation(-30));
            Assert.False(run.IsOver);
            // From 70, −200 stops at 0, so −70 is returned and the run is over.
            Assert.Equal(-70, run.ChangeRelation(-200));
            Assert.Equal(0, run.relation);
            Assert.True(run.IsOver);
        }

        [Fact]
        public void HerHitsGrowByHerBonusAndFiveEveryStepOfDays()
        {
            var run = Run(girl: Asset<GirlData>(g => { g.hitBonus = 5; g.daysPerStep = 2; }));
            // On day 1 only her bonus applies: 10 + 5 = 15. With a step of two days, day 2 is
            // still 15 and day 3 adds five more, giving 20.
            Assert.Equal(15, run.ScaleHit(10));
            run.day = 2;
            Assert.Equal(15, run.ScaleHit(10));
            run.day = 3;
            Assert.Equal(20, run.ScaleHit(10));
            Assert.Equal(0, run.ScaleHit(0)); // a move that does not hit stays harmless
        }

        [Fact]
        public void WorkAndQuarrelPicksAvoidYesterdaysWhenThereIsAChoice()
        {
            var db = Db();
            // Boss days are off, so every pick comes from her ordinary quarrels.
            db.balance.bossEveryDays = 0;
            var works = new[] { Work(), Work() };
            var hero = Asset<CharacterData>(h => h.works.AddRange(works));
            var girl = Asset<GirlData>(g => g.quarrels.AddRange(new[] { Asset<QuarrelData>(), Asset<QuarrelData>() }));
            var run = Run(db, hero, girl);
            WorkGameData work = null;
            QuarrelData quarrel = null;
            // NextDay runs after each pass, so the loop covers days 1 to 6.
            for (int day = 1; day <= 6; day++, run.NextDay())
            {
                // The old value is read as the first argument before the assignment stores the new
                // pick; on day 1 it is null.
                Assert.NotSame(work, work = run.PickWork()); // yesterday's against today's
                Assert.NotSame(quarrel, quarrel = run.PickQuarrel());
            }

            // A hero with a single work; the repeat check must give way when there is nothing else
            // to choose.
            var loner = Run(db, Asset<CharacterData>(h => h.works.Add(works[0])));
            loner.PickWork();
            loner.NextDay();
            Assert.Same(works[0], loner.PickWork()); // the only work comes again
        }

        [Fact]
        public void BossDaysBringHerBossAndEliteQuarrelsWaitForTheirDay()
        {
            var db = Db();
            db.balance.bossEveryDays = 3;
            db.balance.eliteFromDay = 2;
            QuarrelData normal = Asset<QuarrelData>(), elite = Asset<QuarrelData>(q => q.tier = QuarrelTier.Elite),
                boss = Asset<QuarrelData>(q => q.tier = QuarrelTier.Boss);
            var run = Run(db, girl: Asset<GirlData>(g => { g.quarrels.AddRange(new[] { normal, elite }); g.bosses.Add(boss); }));
            // eliteFromDay is 2, so the elite quarrel cannot be picked on day 1.
            Assert.Same(normal, run.PickQuarrel()); // day 1: too early for the elite one
            run.NextDay();
            Assert.Same(elite, run.PickQuarrel()); // day 2: allowed, and yesterday's is avoided
            run.NextDay();
            Assert.True(run.IsBossDay);
            Assert.Same(boss, run.PickQuarrel());
            run.day = 6;
            // Day 6 is a multiple of bossEveryDays, 3.
            Assert.True(run.IsBossDay);

            var noBoss = Run(db, girl: Asset<GirlData>(g => { g.quarrels.Add(normal); g.bosses.Add(null); }));
            noBoss.day = 3;
            Assert.Same(normal, noBoss.PickQuarrel()); // bosses of nulls fall back to her quarrels
            // The run reads this same database, so setting bossEveryDays to 0 turns day 6 into an
            // ordinary day.
            db.balance.bossEveryDays = 0;
            Assert.False(run.IsBossDay); // 0 turns bosses off
        }

        [Fact]
        public void FinishWorkPaysAndTurnsStarsIntoABuffADebuffOrNothing()
        {
            var db = Db();
            EveningEffectData buff = Asset<EveningEffectData>(), debuff = Asset<EveningEffectData>();
            db.buffs.Add(buff);
            db.debuffs.Add(debuff);
            var run = Run(db, Asset<CharacterData>(h => h.startMoney = 10));
            run.todayWork = Work();
            // The score is added to money: 10 + 30 = 40. Reaching all three thresholds gives the
            // buff.
            run.FinishWork(30);
            Assert.Equal(40, run.money);
            Assert.Equal(3, run.starsToday);
            Assert.Same(buff, run.eveningEffect);
            run.FinishWork(9);
            Assert.Equal(0, run.starsToday);
            Assert.Same(debuff, run.eveningEffect);
            run.FinishWork(15);
            Assert.Equal(1, run.starsToday);
            Assert.Null(run.eveningEffect); // between the thresholds: an ordinary evening
        }

        [Fact]
        public void ComfortComesOnlyWhenRelationsAreLowAndNotTwoEveningsRunning()
        {
            var db = Db();
            EveningEffectData cake = Asset<EveningEffectData>(e => e.kind = EveningKind.StrongFirst),
                comfort = Asset<EveningEffectData>(e => e.kind = EveningKind.Comfort);
            db.buffs.AddRange(new[] { cake, comfort });
            var run = Run(db);
            // Each call sets the relation, gives a fresh work and finishes it with a full
            // three-star score.
            void Finish(int relation)
            {
                run.relation = relation;
                run.todayWork = Work();
                run.FinishWork(30);
            }
            Finish(51);
            Assert.Same(cake, run.eveningEffect); // above comfortBelow: no comfort
            Finish(50);
            Assert.Same(comfort, run.eveningEffect); // low enough: comfort before anything else
            // Comfort was yesterday's effect, so at 40 the cake comes instead.
            run.NextDay();
            Finish(40);
            Assert.Same(cake, run.eveningEffect); // not yesterday's comfort again
        }

        [Fact]
        public void AChefBringsOneDishsProductsPlusSomeForEachStar()
        {
            var db = Db();
            // Two stars at two products each add 4 to the dish's 3 (2 cabbage and 1 carrot), which
            // gives 7.
            db.balance.productsPerStar = 2;
            ItemData cabbage = Item("cabbage"), carrot = Item("carrot"), stray = Item("stray");
            var shop = Asset<ChefShopData>(s =>
            {
                s.recipes.Add(new Recipe { dish = Card(Suit.Food, 20), ingredients = { new Ingredient { item = cabbage, count = 2 }, new Ingredient { item = carrot } } });
                s.recipes.Add(new Recipe { ingredients = { new Ingredient { item = stray } } }); // no dish: never brought
            });
            var run = Run(db, Asset<CharacterData>(h => h.shop = shop));
            run.todayWork = Work();
            run.AddItem(cabbage, 1);
            run.FinishWork(20); // two stars: the dish's three, then four more
            Assert.Equal(7, run.broughtToday.Values.Sum());
            // At least the dish's own counts; the extra products may add to either item.
            Assert.True(run.broughtToday[cabbage] >= 2 && run.broughtToday[carrot] >= 1);
            Assert.False(run.broughtToday.ContainsKey(stray));
            // The single cabbage added earlier stays, and what was brought is added on top.
            Assert.Equal(1 + run.broughtToday[cabbage], run.ItemCount(cabbage));
            Assert.Equal(run.broughtToday[carrot], run.ItemCount(carrot));

            run.FinishWork(0); // no stars: just the dish's set, counted afresh
            Assert.Equal(2, run.broughtToday[cabbage]);
            Assert.Equal(1, run.broughtToday[carrot]);
        }

        [Fact]
        public void ItemCountsAreKeptByIdAndNeverGoBelowZero()
        {
            var run = Run();
            // Two separate assets with the same id share one count.
            ItemData meat = Item("meat"), sameId = Item("meat");
            run.AddItem(meat, 2);
            run.AddItem(sameId, 1);
            Assert.Equal(3, run.ItemCount(meat));
            // 3 − 5 stops at 0.
            run.AddItem(meat, -5);
            Assert.Equal(0, run.ItemCount(sameId));
            // A null item is ignored, and its count reads as 0.
            run.AddItem(null, 1);
            Assert.Equal(0, run.ItemCount(null));
        }
    }
}
