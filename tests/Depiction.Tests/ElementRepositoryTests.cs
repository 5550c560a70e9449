/*
 * Checks how ElementRepository gates change notifications. DisableNotifications and
 * EnableNotifications nest like a counter. Changes made while disabled are held back and reported
 * as a single Reset when the last Enable is called. With notifications on, a Clear is reported at
 * once. Listeners receive the inner ThreadSafeObservableCollection as sender, not the repository.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;
using Depiction.DomainModel.Repository;
using Xunit;

namespace Depiction.Tests
{
    // Repositories are driven here without elements: any IElement implementation is WPF-typed.
    public class ElementRepositoryTests
    {
        [Fact]
        public void ChangesWhileNotificationsAreOffReachListenersAsOneResetWhenTheLastTurnsThemOn()
        {
            var repository = new ElementRepository();
            var events = new List<NotifyCollectionChangedAction>();
            repository.CollectionChanged += (sender, args) => events.Add(args.Action);

            repository.DisableNotifications();
            repository.DisableNotifications();
            repository.Clear();
            repository.AddElementList(new List<IElement>(), "gatherer", SourceType.Web, true);
            repository.EnableNotifications();
            // One of two Enable calls is still outstanding, so nothing has been raised yet.
            Assert.Empty(events);
            repository.EnableNotifications();
            // The held-back changes come out as one Reset, not one event each.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, events.ToArray());

            repository.DisableNotifications();
            // A Disable/Enable pair with no change in between raises nothing, so the list still
            // holds a single Reset before the Clear.
            repository.EnableNotifications();
            repository.Clear();
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset }, events.ToArray());
        }

        [Fact]
        public void ListenersAreToldWithTheElementCollectionAsSenderAsTheElementListsOfTheViewExpect()
        {
            var repository = new ElementRepository();
            object sender = null;
            repository.CollectionChanged += (s, args) => sender = s;
            repository.Clear();
            // The sender must be the element collection itself, which is what the view's element
            // lists expect.
            Assert.IsType<ThreadSafeObservableCollection<IElementInternal>>(sender);
        }
    }
}
