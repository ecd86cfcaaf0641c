using System;

/// <summary>
/// Thrown when a manager or game mode is started without what it needs (no current game mode, no
/// current mission, ...). The staged initializers catch it and stay down.
/// </summary>
public class ActivationException : Exception
{
	public ActivationException(string message) : base(message)
	{
	}
}
