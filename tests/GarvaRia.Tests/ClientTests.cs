/*
 * Tests two BrilaVio parts on their own: the mask filter for incoming calls and the fixed-capacity
 * popup list.
 */
using BrilaVio;
using Xunit;

namespace GarvaRia.Tests;

public class IncomingCallFilterTests
{
    [Fact]
    public void MaskHidesOnlyTheMaskedNumber()
    {
        // Traced cases with the mask 2025550123: an empty number, or an empty mask, lets the popup
        // show. The masked number hides even with "x45" after it. "x45", whose part before the
        // extension trims to empty, hides as well.
        var filter = new IncomingCallFilter("2025550123");
        Assert.True(filter.ShouldCallShowPopup(""));
        Assert.True(new IncomingCallFilter("").ShouldCallShowPopup("2025550123"));
        Assert.False(filter.ShouldCallShowPopup("2025550123"));
        Assert.False(filter.ShouldCallShowPopup("2025550123x45"));
        Assert.True(filter.ShouldCallShowPopup("3035550199"));
        Assert.False(filter.ShouldCallShowPopup("x45"));
        // The trimmed form "+1 303-555-0199;ext=" does not parse.
        Assert.True(filter.ShouldCallShowPopup("+1 303-555-0199;ext=45"));
    }
}

public class PopupListTests
{
    /// <summary>
    /// The events exist only to satisfy IPopup; nothing in the test raises them.
    /// </summary>
    private class FakePopup : IPopup
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Number { get; set; }
        public event GarvariaDelegate? GarvariaButtonClicked;
        public event CopyNumberDelegate? CopyButtonClicked;
        public event EventHandler? SkipUpdateButtonClicked;
        public event EventHandler? CloseButtonClicked;
        public event EventHandler? TokenRefreshButtonClicked;
        public void DisposeParent() { }
    }

    [Fact]
    public void FillsFirstFreeSlotAndRemovalFreesIt()
    {
        // With capacity 2, Add returns slot 0, then slot 1, then -1 once full. Removing the popup
        // in slot 0 makes the next Add reuse slot 0 rather than fail.
        var list = new PopupList(2);
        var first = new FakePopup();
        Assert.Equal(0, list.Add(first));
        Assert.Equal(1, list.Add(new FakePopup()));
        Assert.Equal(-1, list.Add(new FakePopup()));
        Assert.Same(first, list.GetPopupByGUID(first.Guid));
        list.RemoveByGUID(first.Guid);
        Assert.Null(list.GetPopupByGUID(first.Guid));
        Assert.Equal(0, list.Add(new FakePopup()));
    }
}
