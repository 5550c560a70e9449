/*
 * Runs the story's interaction rules in the background. When an element of the repository raises
 * DoInteraction, each rule it publishes is executed on every element of the rule's subscriber
 * types (the element itself included when its type is one); subscribers a rule changes raise
 * DoInteraction in turn and are handled after it, publisher before subscriber. Within one run
 * of changes each rule fires at most once from a publisher to a subscriber, so rules that feed
 * each other come to an end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Depiction.API;
using Depiction.Core.Interface;

namespace Depiction.DomainModel.Interaction
{
    public class Router : INotifyPropertyChanged
    {
        private readonly IElementRepository elementRepository;
        private readonly IInteractionRuleRepository ruleRepository;
        private readonly BlockingCollection<IElementInternal> changedElements = new BlockingCollection<IElementInternal>();
        private readonly HashSet<IElementInternal> connected = new HashSet<IElementInternal>();
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private Thread worker;
        private bool processing;
        private string progressMessage;

        public Router(IElementRepository elementRepository, IInteractionRuleRepository ruleRepository)
        {
            this.elementRepository = elementRepository;
            this.ruleRepository = ruleRepository;
            ElementRulePairs = new ElementTupleList();
        }

        /// <summary>
        /// The rules fired so far, from which publisher to which subscriber; saved with the story.
        /// </summary>
        public ElementTupleList ElementRulePairs { get; set; }

        /// <summary>
        /// While set, element changes start no interactions (an element being placed).
        /// </summary>
        public bool InteractionsDisabled { get; set; }

        public bool Processing
        {
            get { return processing; }
            private set { processing = value; NotifyPropertyChanged("Processing"); }
        }

        public string ProgressMessage
        {
            get { return progressMessage; }
            private set { progressMessage = value; NotifyPropertyChanged("ProgressMessage"); }
        }

        /// <summary>
        /// Listens to the repository's elements and starts the background run.
        /// </summary>
        public void BeginAsync()
        {
            if (worker != null) return;
            elementRepository.CollectionChanged += ElementsChanged;
            ConnectAll();
            worker = new Thread(Run) { IsBackground = true, Name = "Interaction router" };
            worker.Start();
        }

        /// <summary>
        /// Stops listening and ends the background run after the rule in progress.
        /// </summary>
        public void CancelAsync()
        {
            elementRepository.CollectionChanged -= ElementsChanged;
            DisconnectAll();
            cancellation.Cancel();
        }

        private void ElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                DisconnectAll();
                ConnectAll();
                return;
            }
            if (e.OldItems != null)
                foreach (var element in e.OldItems.OfType<IElementInternal>())
                    Disconnect(element);
            if (e.NewItems != null)
                foreach (var element in e.NewItems.OfType<IElementInternal>())
                    Connect(element);
        }

        private void ConnectAll()
        {
            foreach (var element in elementRepository.AllElements)
                Connect(element);
        }

        private void Connect(IElementInternal element)
        {
            lock (connected)
                if (connected.Add(element)) element.DoInteraction += ElementChanged;
        }

        private void Disconnect(IElementInternal element)
        {
            lock (connected)
                if (connected.Remove(element)) element.DoInteraction -= ElementChanged;
        }

        private void DisconnectAll()
        {
            lock (connected)
            {
                foreach (var element in connected)
                    element.DoInteraction -= ElementChanged;
                connected.Clear();
            }
        }

        private void ElementChanged(IElementInternal element)
        {
            if (!InteractionsDisabled && !cancellation.IsCancellationRequested)
                changedElements.Add(element);
        }

        private void Run()
        {
            try
            {
                while (true)
                {
                    var publisher = changedElements.Take(cancellation.Token);
                    Processing = true;
                    var fired = new HashSet<Tuple<IInteractionRule, IElementInternal, IElementInternal>>();
                    do
                    {
                        Publish(publisher, fired);
                    } while (!cancellation.IsCancellationRequested && changedElements.TryTake(out publisher));
                    ProgressMessage = null;
                    Processing = false;
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void Publish(IElementInternal publisher, HashSet<Tuple<IInteractionRule, IElementInternal, IElementInternal>> fired)
        {
            foreach (var rule in ruleRepository.GetInteractionRules(publisher.ElementType))
            {
                var subscribers = elementRepository.GetAllElementsAndChildren().OfType<IElementInternal>().Where(e => rule.Subscribers.Contains(e.ElementType));
                foreach (var subscriber in subscribers.Where(s => fired.Add(Tuple.Create(rule, publisher, s))).ToList())
                {
                    if (cancellation.IsCancellationRequested) return;
                    ProgressMessage = rule.Name;
                    try
                    {
                        rule.ExecuteRule(publisher, subscriber);
                        ElementRulePairs.Add(rule.Name, publisher, subscriber);
                    }
                    catch (Exception ex)
                    {
                        DepictionAccess.NotificationService.WriteToLog(string.Format("The interaction rule \"{0}\" failed", rule.Name), ex);
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
