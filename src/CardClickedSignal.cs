/*
 * Signal carrying the tapped CardView, which CardMediator dispatches.
 */
using strange.extensions.signal.impl;

public class CardClickedSignal : Signal<CardView>
{
}
