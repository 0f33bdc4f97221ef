/*
 * Argument-free signal that MenuContext binds as a single shared instance.
 */
using strange.extensions.signal.impl;

public class OpenSidebarSignal : Signal
{
}
