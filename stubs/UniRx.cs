// Stand-in for UniRx: its operators handed on to System.Reactive, with time on the engine's frame clock
// (EngineLoop.Frame advances it), so timers, intervals and delays run on the main thread, frame by frame.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;
using UnityEngine.EventSystems;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default;
    }

    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly System.Reactive.Subjects.Subject<T> subject = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => subject.OnNext(value);
        public void OnError(Exception error) => subject.OnError(error);
        public void OnCompleted() => subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
    }

    public class CompositeDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable items = new System.Reactive.Disposables.CompositeDisposable();
        public void Add(IDisposable item) => items.Add(item);
        public void Clear() => items.Clear();
    }

    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T value;
        readonly System.Reactive.Subjects.Subject<T> changed = new System.Reactive.Subjects.Subject<T>();
        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) => value = initialValue;

        public T Value
        {
            get => value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(this.value, value)) SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            changed.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changed.Subscribe(observer);
        }
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { }
    [Serializable] public class StringReactiveProperty : ReactiveProperty<string> { }

    public static class Observable
    {
        internal static readonly HistoricalScheduler clock = new HistoricalScheduler();
        internal static readonly Subject<long> update = new Subject<long>(), lateUpdate = new Subject<long>();

        internal static void AdvanceTo(double seconds) =>
            clock.AdvanceTo(DateTimeOffset.MinValue.AddTicks((long)(seconds * TimeSpan.TicksPerSecond)));

        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, clock);
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, clock);
        /// <summary>
        /// Every subscriber sees the engine's frame count here and they all share one stream, while
        /// UniRx's EveryUpdate counts from zero for each subscription.
        /// </summary>
        public static IObservable<long> EveryUpdate() => update;
        public static IObservable<long> EveryLateUpdate() => lateUpdate;

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, clock);

        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount) =>
            Rx.SelectMany(source, x => Rx.Select(Rx.Take(Rx.Skip(update, frameCount - 1), 1), _ => x));

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component component) =>
            source.TakeUntilDisable(component.gameObject);

        // A destroyed object ends the sequence at once.
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject gameObject) =>
            gameObject.destroyed ? Rx.Empty<T>()
                : Rx.TakeUntil(source, Rx.FromEvent(h => gameObject.disabled += h, h => gameObject.disabled -= h));

        public static IDisposable AddTo(this IDisposable disposable, CompositeDisposable container)
        {
            container.Add(disposable);
            return disposable;
        }

        public static IDisposable AddTo(this IDisposable disposable, Component component)
        {
            // If the object is already destroyed, destroying never fires again, so the disposable
            // is never disposed here, while UniRx disposes it at once in that case.
            component.gameObject.destroying += disposable.Dispose;
            return disposable;
        }
    }
}

namespace UniRx.Triggers
{
    public class ObservablePointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler
    {
        internal readonly Subject<PointerEventData> down = new Subject<PointerEventData>(), up = new Subject<PointerEventData>(),
            beginDrag = new Subject<PointerEventData>(), drag = new Subject<PointerEventData>();

        public void OnPointerDown(PointerEventData eventData) => down.OnNext(eventData);
        public void OnPointerUp(PointerEventData eventData) => up.OnNext(eventData);
        public void OnBeginDrag(PointerEventData eventData) => beginDrag.OnNext(eventData);
        public void OnDrag(PointerEventData eventData) => drag.OnNext(eventData);
    }

    public static class ObservableTriggerExtensions
    {
        static ObservablePointerTrigger Trigger(Component c) =>
            c.GetComponent<ObservablePointerTrigger>() ?? c.gameObject.AddComponent<ObservablePointerTrigger>();

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component c) => Trigger(c).down;
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component c) => Trigger(c).up;
        public static IObservable<PointerEventData> OnBeginDragAsObservable(this Component c) => Trigger(c).beginDrag;
        public static IObservable<PointerEventData> OnDragAsObservable(this Component c) => Trigger(c).drag;
    }
}
