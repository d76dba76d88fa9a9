/*
 * Ticks whole worlds with World.update and checks the prop rules that run there: refreshable
 * racks, substrate counts derived from research points, goal visits, and the goal juice that an
 * end-goal sink sends to machine makers. Tests that tick a world place the goal props first with
 * addGoals.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestWorld;

public unsafe class PropLogicTests
{
    static void tick(World world, int ticks)
    {
        for (int i = 0; i < ticks; i++)
            world.update();
    }

    [Fact]
    public void RefreshableRackRefillsOneItemAfterItsDelay()
    {
        var world = new World();
        addGoals(world);
        Prop* rack = addProp(world, PropPrototypeId.ToolRack, Vector3.zero);
        rack->data.refreshable.maxAmount = 2;
        rack->data.refreshable.amountPerPull = 1;
        // Starting with no refresh scheduled, the first item appears on the 9001st update and the
        // second 9000 updates later; none is added past maxAmount 2, and nextRefreshTick is back
        // at ulong.MaxValue once the rack is full.
        rack->data.refreshable.nextRefreshTick = ulong.MaxValue;

        tick(world, 9000);
        Assert.Equal(0, rack->data.refreshable.storedAmount);
        tick(world, 1);
        Assert.Equal(1, rack->data.refreshable.storedAmount);
        tick(world, 9000);
        Assert.Equal(2, rack->data.refreshable.storedAmount);
        tick(world, 9001);
        Assert.Equal(2, rack->data.refreshable.storedAmount);
        Assert.Equal(ulong.MaxValue, rack->data.refreshable.nextRefreshTick);
    }

    [Fact]
    public void SubstrateCountsFollowTheCostTable()
    {
        // Each substrateCosts entry that is reached adds one substrate beyond the first, so
        // cost[1] - 1 gives 1 and cost[1] gives 2, and even a huge level stops at Length - 1.
        Assert.Equal(1, PropLogic.getTotalSubstratesAtResearchLevel(0));
        Assert.Equal(1, PropLogic.getTotalSubstratesAtResearchLevel(Constants.substrateCosts[1] - 1));
        Assert.Equal(2, PropLogic.getTotalSubstratesAtResearchLevel(Constants.substrateCosts[1]));
        Assert.Equal(Constants.substrateCosts.Length - 1, PropLogic.getTotalSubstratesAtResearchLevel(long.MaxValue - 1));

        var world = new World();
        world.data.goalData.substratesClaimed = 1;
        world.data.goalData.researchPointsProduced = Constants.substrateCosts[2];
        // cost[2] reaches 3 substrates in all, and with 1 already claimed, 2 remain.
        Assert.Equal(2, PropLogic.getAvailableSubstrates(world));
    }

    [Fact]
    public void APlayerNearLifeSupportMarksTheVisitWithNoSubstrateMakerPlaced()
    {
        var world = new World();
        addProp(world, PropPrototypeId.LifeSupport, new Vector3(3, 0, 0));
        // A player with a fresh id in slot 0 is enough for one update to record the visit to life
        // support.
        world.data.players.set(0, new PlayerData { id = new NetUid(System.Guid.NewGuid()) });
        world.update();
        Assert.True(world.data.goalData.hasBeenToLifeSupport);
        Assert.False(world.data.goalData.hasBeenToSubstrateMaker);
    }

    [Fact]
    public void SatisfiedOverclockerFeedsTheNearestMachineMaker()
    {
        var world = new World();
        TestWorld.holder(world);
        addGoals(world);
        Prop* maker = addProp(world, PropPrototypeId.MachineMaker, new Vector3(5, 0, 0));
        Prop* far = addProp(world, PropPrototypeId.MachineMaker, new Vector3(50, 0, 0));
        var output = new List<ConnectionPointPrototype> { point(ConnectionPointType.Output, FluidPrototypeId.Flux) };
        var input = new List<ConnectionPointPrototype> { point(ConnectionPointType.Input, FluidPrototypeId.Flux) };
        Prop* source = addProp(world, PropPrototypeId.SourceFlux, Vector3.zero, output);
        Prop* sink = addProp(world, PropPrototypeId.EndGoalSink, new Vector3(6, 0, 0), input);
        NodeLogic.connect(world, pointOf(world, source, 0, 0), pointOf(world, sink, 0, 0));

        // 61 updates give two payouts: every maker gets 1 per payout, the nearest one also gets
        // the sink's Flux value, and the maker at 50 m gets only the base.
        tick(world, 61);
        long perSecond = 1 + Constants.goalSinkNodeValues[FluidPrototypeId.Flux];
        Assert.Equal(2 * perSecond, maker->data.machineMaker.storedGoalJuice);
        Assert.Equal(2, far->data.machineMaker.storedGoalJuice);

        // Upgrading the sink's slot 0 doubles its share of the per-second rate.
        sink->setUpgraded(0, true);
        Assert.Equal(1 + 2 * Constants.goalSinkNodeValues[FluidPrototypeId.Flux], PropLogic.calculateGoalJuicePerSecond(world, maker->getHandleToSelf()));
    }
}
