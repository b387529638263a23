/*
 * A ContentView that collects swipes in all four directions into one Swipe event. The constructor
 * attaches one recognizer per direction, and each recognizer re-raises its Swiped event as Swipe.
 */
using System;
using Xamarin.Forms;

namespace RalleNix.CustomControls
{
    public class SwipeContainer : ContentView
    {
        public SwipeContainer()
        {
            GestureRecognizers.Add(GetSwipeGestureRecognizer(SwipeDirection.Left));
            GestureRecognizers.Add(GetSwipeGestureRecognizer(SwipeDirection.Right));
            GestureRecognizers.Add(GetSwipeGestureRecognizer(SwipeDirection.Up));
            GestureRecognizers.Add(GetSwipeGestureRecognizer(SwipeDirection.Down));
        }

        public event EventHandler<SwipedEventArgs> Swipe;

        private SwipeGestureRecognizer GetSwipeGestureRecognizer(SwipeDirection direction)
        {
            SwipeGestureRecognizer gestureRecognizer = new SwipeGestureRecognizer() { Direction = direction };

            // The container, not the recognizer, is passed as sender; handlers read e.Direction to
            // learn which way the swipe went.
            gestureRecognizer.Swiped += (sender, e) => Swipe?.Invoke(this, e);

            return gestureRecognizer;

        }

    }
}
