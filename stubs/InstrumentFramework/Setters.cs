// Stand-in for NI InstrumentStudio's framework: batched attribute updates and update actions, only what the Fgen plug-in calls.
using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>Queues attribute setters and actions, high-priority ones first, and applies them when disposed.</summary>
    public sealed class BatchedAttributeSetter : IDisposable
    {
        private readonly List<Action> _highPriority = new List<Action>();
        private readonly List<Action> _normal = new List<Action>();

        public BatchedAttributeSetter(IInstrumentMemento memento)
        {
            Memento = memento;
        }

        public IInstrumentMemento Memento { get; }

        public void AddAction(Action action, bool addHighPriorityAction = false)
            => (addHighPriorityAction ? _highPriority : _normal).Add(action);

        public void AddSetter<T>(T value, IAttribute<T> attribute, bool isAvailable = true, bool addHighPriorityAction = false)
            => AddAction(() =>
            {
                attribute.CurrentValue = value;
                if (isAvailable)
                    attribute.MarkAvailable();
                else
                    attribute.MarkNotAvailable();
            }, addHighPriorityAction);

        public void QueryAndAddAction<T>(Func<SourceIdentificationInformation, T> query, SourceIdentificationInformation sourceIdInfo, IAttribute<T> attribute)
            => AddSetter(query(sourceIdInfo), attribute);

        public void Dispose()
        {
            foreach (var action in _highPriority)
                action();
            foreach (var action in _normal)
                action();
            _highPriority.Clear();
            _normal.Clear();
        }
    }

    public interface IUpdateAction
    {
        UpdateBehavior UpdateBehavior { get; }
        void Execute();
    }

    public sealed class UpdateAction : IUpdateAction
    {
        private readonly Action _action;

        public UpdateAction(Action action, UpdateBehavior updateBehavior)
        {
            _action = action;
            UpdateBehavior = updateBehavior;
        }

        public UpdateBehavior UpdateBehavior { get; }

        public void Execute() => _action();
    }

    public static class UpdateActionExtensions
    {
        public static IUpdateAction CreateUpdateAction<T>(this IAttribute<T> attribute, T value)
            => new UpdateAction(() => attribute.CurrentValue = value, attribute.UpdateBehavior);
    }
}
