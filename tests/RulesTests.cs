using Xunit;
using static LoversQuarrel.Tests.Make;

namespace LoversQuarrel.Tests
{
    /// <summary>Names' words and signs, the dossier's matching rules and the work's star thresholds.</summary>
    public class RulesTests : Play
    {
        [Theory]
        [InlineData(1, "день")]
        [InlineData(5, "дней")]
        [InlineData(12, "дней")] // the teens
        [InlineData(21, "день")] // past the teens, the last digit rules
        [InlineData(111, "дней")] // only the last two digits count
        [InlineData(-2, "дня")] // the sign does not matter
        public void PluralPicksTheRussianCountForm(int n, string word) =>
            Assert.Equal(word, Names.Plural(n, "день", "дня", "дней"));

        [Fact]
        public void SignedUsesAPlusATypographicMinusAndABareZero()
        {
            Assert.Equal("+5", Names.Signed(5));
            Assert.Equal("\u22125", Names.Signed(-5));
            Assert.Equal("0", Names.Signed(0));
        }

        [Fact]
        public void AReactionMatchesItsSuitOrAnyOfItsTags()
        {
            var humor = Like(Suit.Humor);
            Assert.True(humor.Matches(Card(Suit.Humor, 10)));
            Assert.False(humor.Matches(Card(Suit.Care, 10, CardTag.Flowers)));
            var sweet = Like(tags: CardTag.Flowers | CardTag.Sweets);
            Assert.True(sweet.Matches(Card(Suit.Care, 10, CardTag.Sweets | CardTag.Cats)));
            Assert.False(sweet.Matches(Card(Suit.Care, 10, CardTag.Cats)));
            Assert.False(Like().Matches(Card(Suit.None, 10))); // an empty reaction never fires, even on a suitless card
        }

        [Fact]
        public void TraitsConflictOnASharedSuitOrTagWhetherTheyLikeItOrNot()
        {
            var likesHumor = Trait(Like(Suit.Humor));
            Assert.True(likesHumor.ConflictsWith(Trait(Like(Suit.Humor, like: false))));
            Assert.True(Trait(Like(tags: CardTag.Cats | CardTag.Plush)).ConflictsWith(Trait(Like(Suit.Care, CardTag.Plush))));
            Assert.False(likesHumor.ConflictsWith(Trait(Like(Suit.Care, CardTag.Cats))));
            Assert.False(Trait(Like(tags: CardTag.Cats)).ConflictsWith(Trait(Like(tags: CardTag.Plush)))); // no suit on either side is no clash
        }

        [Fact]
        public void StarsCountEveryThresholdReachedInAnyOrder()
        {
            var work = Asset<ChefServeData>(w => w.stars = new[] { 30, 10, 20 });
            Assert.Equal(0, work.Stars(9));
            Assert.Equal(1, work.Stars(10));
            Assert.Equal(2, work.Stars(25));
            Assert.Equal(3, work.Stars(99));
        }
    }
}
