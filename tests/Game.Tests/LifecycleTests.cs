/*
 * Checks the staged lifecycle of managers through a test manager that logs each stage it runs and
 * fails the one stage it is told to. Bringing up a later stage runs the missing earlier ones
 * first, tearing down runs the later stages first, and a failed stage stops the chain. It also
 * checks that a second Manager of a type destroys itself, and the ordering of the natural sort
 * comparer.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The staged lifecycle that every manager of the game goes through, and the single instance of a
/// Manager.
/// </summary>
public class LifecycleTests
{
	public LifecycleTests()
	{
		Engine.ResetWorld();
	}

	public class StagedManager : SessionManagerBase<StagedManager>
	{
		/// <summary>
		/// Stage names in the order the base class ran them.
		/// </summary>
		public readonly List<string> steps = new List<string>();
		/// <summary>
		/// Name of the stage that reports failure; null lets every stage succeed.
		/// </summary>
		public string failing;

		private bool Step(string stage)
		{
			steps.Add(stage);
			return stage != failing;
		}

		protected override bool AttemptToInitializeForApplication() { return Step("init application"); }
		/// <summary>
		/// The base's playthrough step runs first, and the stage is logged only when it succeeds.
		/// </summary>
		protected override bool AttemptToInitializeForPlaythrough() { return base.AttemptToInitializeForPlaythrough() && Step("init playthrough"); }
		protected override bool AttemptToInitializeForScene() { return Step("init scene"); }
		protected override bool AttemptToInitializeForGameplay() { return Step("init gameplay"); }
		protected override bool AttemptToActuateForGameplay() { return Step("actuate"); }
		protected override bool AttemptToDeactuateForGameplay() { return Step("deactuate"); }
		protected override bool AttemptToTeardownForGameplay() { return Step("teardown gameplay"); }
		protected override bool AttemptToTeardownForScene() { return Step("teardown scene"); }
		protected override bool AttemptToTeardownForPlaythrough() { return Step("teardown playthrough"); }
		protected override bool AttemptToTeardownForApplication() { return Step("teardown application"); }
	}

	private static StagedManager NewManager()
	{
		return new GameObject("Staged").AddComponent<StagedManager>();
	}

	[Fact]
	public void ActuatingBringsUpTheEarlierStagesInOrder()
	{
		StagedManager manager = NewManager();

		// Actuating from nothing brings up scene and gameplay, but not application or playthrough.
		Assert.True(manager.ActuateForGameplay());

		Assert.Equal(new[] { "init scene", "init gameplay", "actuate" }, manager.steps);
		Assert.True(manager.IsInitializedForScene && manager.IsInitializedForGameplay && manager.IsActuatedForGameplay);
	}

	[Fact]
	public void TearingDownTheApplicationBringsDownTheLaterStagesFirst()
	{
		StagedManager manager = NewManager();
		manager.InitializeForPlaythrough();
		manager.ActuateForGameplay();
		// Cleared so that only the teardown's own steps are compared.
		manager.steps.Clear();

		Assert.True(manager.TeardownForApplication());

		Assert.Equal(new[] { "deactuate", "teardown gameplay", "teardown scene", "teardown playthrough", "teardown application" }, manager.steps);
		Assert.False(manager.IsInitializedForApplication || manager.IsInitializedForPlaythrough || manager.IsInitializedForScene);
	}

	[Fact]
	public void PlaythroughInitBringsUpTheApplicationFirst()
	{
		StagedManager manager = NewManager();

		Assert.True(manager.InitializeForPlaythrough());

		Assert.Equal(new[] { "init application", "init playthrough" }, manager.steps);
	}

	[Fact]
	public void AFailedStageStaysDownAndStopsTheLaterOnes()
	{
		StagedManager manager = NewManager();
		manager.failing = "init scene";

		Assert.False(manager.ActuateForGameplay());
		Assert.Equal(new[] { "init scene" }, manager.steps);
		// The failed scene init left every stage down and never ran the later stages.
		Assert.False(manager.IsInitializedForScene || manager.IsInitializedForGameplay || manager.IsActuatedForGameplay);

		manager.failing = null;
		// With the failure cleared, a retry starts again from the scene stage and succeeds.
		Assert.True(manager.ActuateForGameplay());
		Assert.True(manager.IsActuatedForGameplay);
	}

	[Fact]
	public void AFailedTeardownKeepsTheStageAndTheOnesAroundIt()
	{
		StagedManager manager = NewManager();
		manager.ActuateForGameplay();
		manager.failing = "teardown gameplay";

		// Deactuation succeeds first, then the teardown fails at gameplay, so scene and gameplay
		// stay initialized while actuation is already off.
		Assert.False(manager.TeardownForScene());

		Assert.True(manager.IsInitializedForScene && manager.IsInitializedForGameplay);
		Assert.False(manager.IsActuatedForGameplay);
	}

	public class SingleManager : Manager<SingleManager>
	{
	}

	[Fact]
	public void ASecondManagerDestroysItselfAndTheFirstStays()
	{
		SingleManager first = new GameObject("First").AddComponent<SingleManager>();
		GameObject second = new GameObject("Second");
		second.AddComponent<SingleManager>();

		// Unity's overloaded == reports a destroyed object as null, so this shows the whole second
		// GameObject was destroyed.
		Assert.True(second == null);
		Assert.Same(first, SingleManager.Instance);
	}

	[Fact]
	public void NaturalOrderPutsNumbersInNumericOrder()
	{
		List<string> names = new List<string> { "Marker10", "Marker9", "Marker1", "Lap 2" };
		names.Sort(new NaturalSortComparer<string>());

		// Digit runs compare as numbers (1 < 9 < 10), and "Lap 2" sorts before "Marker" by its
		// letters.
		Assert.Equal(new[] { "Lap 2", "Marker1", "Marker9", "Marker10" }, names);

		// Passing false gives the reverse order.
		names.Sort(new NaturalSortComparer<string>(false));
		Assert.Equal(new[] { "Marker10", "Marker9", "Marker1", "Lap 2" }, names);
	}
}
