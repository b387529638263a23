/*
 * Tests item storage and the swipe control against the running app that the "app" test collection
 * shares. The first test takes the store that a new BaseViewModel exposes, expects it to be the
 * mock store, and reads an update back through a second view model's store, so both view models
 * must reach the same items. The AzureDataStore tests talk to the local server and read its Items
 * dictionary directly to confirm that each write landed. They also check that null items, missing
 * ids and repeated deletes answer false. The swipe theory gives each direction's move to every
 * recognizer and expects exactly one Swipe event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalleNix.CustomControls;
using RalleNix.Services;
using RalleNix.ViewModels;
using Xamarin.Forms;
using Xunit;
using Item = RalleNix.Models.Item;

namespace RalleNix.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection never run in parallel with each other, so these tests
    /// can change the shared app in turn.
    /// </summary>
    [Collection("app")]
    public class ItemStoreTests
    {
        readonly TheApp app;

        public ItemStoreTests(TheApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task DataStoreOfTheAppAddsUpdatesGetsAndDeletes()
        {
            // Starts from the home screen so navigation left by an earlier test does not carry
            // over.
            app.Home();
            var store = new BaseViewModel().DataStore;
            // A fresh Guid keeps this item apart from items left by other tests or earlier runs.
            var id = Guid.NewGuid().ToString();

            Assert.IsType<MockDataStore>(store);
            Assert.True(await store.AddItemAsync(new Item { Id = id, Text = "Added item" }));
            Assert.Equal("Added item", (await store.GetItemAsync(id)).Text);
            Assert.True(await store.UpdateItemAsync(new Item { Id = id, Text = "Updated item" }));
            // A second BaseViewModel must see the update, so the stored items cannot belong to one
            // view model instance.
            Assert.Equal("Updated item", (await new BaseViewModel().DataStore.GetItemAsync(id)).Text);
            // Assert.Single fails on zero matches or on several, so the update must replace the
            // item rather than add a copy.
            Assert.Single(await store.GetItemsAsync(), i => i.Id == id);
            Assert.True(await store.DeleteItemAsync(id));
            // Once deleted, a lookup is expected to give null rather than throw.
            Assert.Null(await store.GetItemAsync(id));
            Assert.DoesNotContain(await store.GetItemsAsync(), i => i.Id == id);
        }

        [Fact]
        public async Task AzureDataStoreRoundTripsThroughTheBackend()
        {
            app.Home();
            var store = new AzureDataStore();
            var id = Guid.NewGuid().ToString();

            Assert.True(await store.AddItemAsync(new Item { Id = id, Text = "Azure item", Description = "first" }));
            // Reads the server's own dictionary, so this proves the add reached the backend and
            // was not only kept in the client.
            Assert.Equal("Azure item", app.Server.Items[id].Text);
            // The listing must carry the description as well as the id, showing that the fields
            // made the round trip.
            Assert.Contains(await store.GetItemsAsync(true), i => i.Id == id && i.Description == "first");
            Assert.Equal("Azure item", (await store.GetItemAsync(id)).Text);

            Assert.True(await store.UpdateItemAsync(new Item { Id = id, Text = "Azure item", Description = "second" }));
            Assert.Equal("second", app.Server.Items[id].Description);
            Assert.Equal("second", (await store.GetItemAsync(id)).Description);

            Assert.True(await store.DeleteItemAsync(id));
            Assert.False(app.Server.Items.ContainsKey(id));
            Assert.DoesNotContain(await store.GetItemsAsync(true), i => i.Id == id);
            // A second delete of the same id must answer false, since the server no longer holds
            // it.
            Assert.False(await store.DeleteItemAsync(id));
        }

        [Fact]
        public async Task AzureDataStoreAnswersFalseWithoutItemOrId()
        {
            app.Home();
            var store = new AzureDataStore();
            // The count is taken first so the test can show that none of the refused calls added
            // an item.
            var before = app.Server.Items.Count;

            Assert.False(await store.AddItemAsync(null));
            Assert.False(await store.UpdateItemAsync(null));
            // An item with no Id must be refused; the check on "No id" further down also rules out
            // the item being stored under some other id.
            Assert.False(await store.UpdateItemAsync(new Item { Text = "No id" }));
            Assert.False(await store.DeleteItemAsync(string.Empty));
            Assert.Equal(before, app.Server.Items.Count);
            Assert.DoesNotContain(app.Server.Items.Values, i => i.Text == "No id");
        }

        [Theory]
        [InlineData(SwipeDirection.Left, -200, 0)]
        [InlineData(SwipeDirection.Right, 200, 0)]
        [InlineData(SwipeDirection.Up, 0, -200)]
        [InlineData(SwipeDirection.Down, 0, 200)]
        public void SwipeContainerRaisesOneSwipeForEachDirection(SwipeDirection direction, double x, double y)
        {
            // Keeps the sender and the direction of every raised event, so the test can check
            // both.
            var swipes = new List<(object Sender, SwipeDirection Direction)>();
            SwipeContainer container = null;

            app.Run(() =>
            {
                container = new SwipeContainer { Content = new Label { Text = "Swipe me" } };
                container.Swipe += (sender, e) => swipes.Add((sender, e.Direction));
                // As the platform does: every swipe recognizer gets the move, then is asked to detect its direction.
                var recognizers = container.GestureRecognizers.OfType<SwipeGestureRecognizer>().ToList();
                // Every recognizer gets the same move. For Left, x is -200 and y is 0, and only
                // the Left recognizer should then report a swipe.
                foreach (ISwipeGestureController recognizer in recognizers)
                    recognizer.SendSwipe(container, x, y);
                foreach (var recognizer in recognizers)
                    ((ISwipeGestureController)recognizer).DetectSwipe(container, recognizer.Direction);
            });

            // Fails if the move raised no swipe or raised several, one for each recognizer.
            var swipe = Assert.Single(swipes);
            Assert.Same(container, swipe.Sender);
            Assert.Equal(direction, swipe.Direction);
        }
    }
}
