/*
 * Tests the Profile against a fresh profiler scene for each test. It covers unlocking and opening
 * a person, updates replacing less precise data, renames reaching both the label and the graph
 * node, targeting and merging persons. It also covers updates that unlock their person, contact
 * entries that grow the graph, and data under a field with no category.
 */
using System.Linq;
using Orwell.Applications;
using UnityEngine;
using Xunit;
using static SceneParts;

public class ProfilerTests : EngineTest
{
    private readonly ProfilerScene _scene;

    public ProfilerTests()
    {
        _scene = new ProfilerScene();
    }

    private ProfilerPersonNode Node(string personId)
    {
        // Graph nodes are named after their person id. A missing node gives null, so asserts can
        // check that one was removed.
        Transform node = _scene.Graph._scrollRect.content.Find(personId);
        return node == null ? null : node.GetComponent<ProfilerPersonNode>();
    }

    [Fact]
    public void APersonIsUnlockedOnceThenItsProfileIsShownUpdatedAndMadeTheTarget()
    {
        Person alice = _scene.AddPerson("CHAR_A", "Alice");

        // The delayed unlock and the instant unlock together still leave a single node, which
        // carries the new-person indicator.
        _scene.Profile.UnlockPerson("CHAR_A");
        Engine.RunFor(0.6f);
        _scene.Profile.UnlockPersonInstant(alice);
        Assert.True(alice.IsUnlocked);
        Assert.Equal(1, _scene.Graph._scrollRect.content.childCount);
        Assert.True(Node("CHAR_A")._newPersonIndicator.activeSelf);
        Assert.True(_scene.Profile._notificationRelationshipTab.activeSelf);

        // Opening the profile opens the app on tab 1 and shows the name. It marks the person as
        // viewed and clears the relationship notification and the new-person indicator.
        _scene.Profile.OpenProfile(alice);
        Assert.True(ApplicationManager.GetInstance().IsOpened(_scene.Profile));
        Assert.True(_scene.Window.IsOpened(1));
        Assert.Equal("Alice", _scene.ProfilePresenter._nameLabel.text);
        Assert.True(alice.WasViewedInProfiler);
        Assert.False(_scene.Profile._notificationRelationshipTab.activeSelf);
        Assert.False(Node("CHAR_A")._newPersonIndicator.activeSelf);

        UpdateProfileState shortHair = Update(11, "CHAR_A", Person.BaseData.Appearance, "short hair");
        // The long-hair update names the short-hair one as the entry it refines. After both are
        // applied, only "long hair" is kept and shown, and the short-hair state is flagged as
        // superseded.
        UpdateProfileState longHair = Update(12, "CHAR_A", Person.BaseData.Appearance, "long hair", shortHair);
        _scene.Profile.ApplyProfileUpdate(shortHair);
        _scene.Profile.ApplyProfileUpdate(longHair);
        Engine.Frame();
        Assert.Equal(new[] { "long hair" }, alice.GetData(Person.BaseData.Appearance).Select(e => e.Text));
        Assert.True(shortHair.MorePreciseDataSubmitted);
        PersonDataEntry shown = Assert.Single(_scene.ProfilePresenter.GetComponentsInChildren<PersonDataEntry>(true));
        Assert.Equal("long hair", shown._text.text);
        // A name update changes both the profile label and the node label.
        _scene.Profile.ApplyProfileUpdate(Update(13, "CHAR_A", Person.BaseData.Name, "Alice Ek"));
        Assert.Equal("Alice Ek", _scene.ProfilePresenter._nameLabel.text);
        Assert.Equal("Alice Ek", Node("CHAR_A")._nameLabel.text);

        _scene.Profile.SetTargetPerson(alice);
        // Targeting takes effect within 2.5 s. After that the node's target marker is on and the
        // graph's image receives raycasts.
        Engine.RunFor(2.5f);
        Assert.True(alice.IsTarget);
        Assert.True(Node("CHAR_A")._targetIndicator.activeSelf);
        Assert.True(_scene.Graph._scrollRect.GetComponent<UnityEngine.UI.Image>().raycastTarget);
    }

    [Fact]
    public void MergingPersonsKeepsTheTargetWithTheOriginsDataAndDropsTheOriginsNode()
    {
        Person alice = _scene.AddPerson("CHAR_A", "Alice");
        Person bob = _scene.AddPerson("CHAR_B", "Bob");
        bob.AddData(Person.BaseData.Occupation, "Baker");
        _scene.Profile.UnlockPersonInstant(alice);
        _scene.Profile.UnlockPersonInstant(bob);
        _scene.Profile.OpenProfile(bob);

        // Bob's data moves to Alice, the profile switches from Bob to Alice showing his
        // occupation, and Bob's node is removed.
        _scene.Profile.MergePersons("CHAR_B", "CHAR_A");
        Engine.Frame();

        Assert.Contains("Baker", alice.GetData(Person.BaseData.Occupation).Select(e => e.Text));
        Assert.Equal("Alice", _scene.ProfilePresenter._nameLabel.text);
        Assert.Equal("Baker", _scene.ProfilePresenter._occupationLabel.text);
        Assert.Null(Node("CHAR_B"));
        Assert.NotNull(Node("CHAR_A"));
    }

    [Fact]
    public void AnUpdateUnlocksItsPersonUnlessMorePreciseDataCameFirst()
    {
        Person alice = _scene.AddPerson("CHAR_A", "Alice");
        UpdateProfileState superseded = Update(21, "CHAR_A", Person.BaseData.Aliases, "Al");
        // An update already flagged as superseded is skipped entirely, so Alice stays locked and
        // has no aliases.
        superseded.MorePreciseDataSubmitted = true;
        _scene.Profile.ApplyProfileUpdate(superseded);
        Assert.False(alice.IsUnlocked);
        Assert.Empty(alice.GetData(Person.BaseData.Aliases));

        _scene.Profile.ApplyProfileUpdate(Update(22, "CHAR_A", Person.BaseData.Aliases, "Ally"));
        Assert.True(alice.IsUnlocked);
        Assert.NotNull(Node("CHAR_A"));
        Assert.Equal("Ally", alice.GetData(Person.BaseData.Aliases)[0].Text);
    }

    [Fact]
    public void ContactsNamingAnotherPersonLinkTheirNodes()
    {
        Person alice = _scene.AddPerson("CHAR_A", "Alice");
        Person bob = _scene.AddPerson("CHAR_B", "Bob");
        Person carol = _scene.AddPerson("CHAR_C", "Carol");
        _scene.Profile.UnlockPersonInstant(alice);
        _scene.Profile.UnlockPersonInstant(bob);
        // A contact naming locked Carol leaves the graph with 2 children. A contact naming
        // unlocked Bob raises it to 3, unlocking Carol raises it to 5, and removing Bob's nodes
        // drops it back to 3 with Carol's node kept.
        _scene.Profile.ApplyProfileUpdate(Update(31, "CHAR_A", Person.BaseData.Contacts, "Works with CHAR_C"));
        Assert.Equal(2, _scene.Graph._scrollRect.content.childCount);

        _scene.Profile.ApplyProfileUpdate(Update(32, "CHAR_A", Person.BaseData.Contacts, "Friend of CHAR_B"));
        Assert.Equal(3, _scene.Graph._scrollRect.content.childCount);
        _scene.Profile.UnlockPersonInstant(carol);
        Assert.Equal(5, _scene.Graph._scrollRect.content.childCount);

        _scene.Graph.RemoveGraphNodes("CHAR_B");
        Engine.Frame();
        Assert.Equal(3, _scene.Graph._scrollRect.content.childCount);
        Assert.NotNull(Node("CHAR_C"));
    }

    [Fact]
    public void DataOfAFieldWithoutACategoryLeavesTheOthersShown()
    {
        Person alice = _scene.AddPerson("CHAR_A", "Alice");
        _scene.Profile.UnlockPersonInstant(alice);
        _scene.Profile.OpenProfile(alice);
        // The entry under the Empty field produces no shown entry, while the alias is still shown
        // as the only one.
        alice.AddData(Person.BaseData.Empty, "F-CHAR_A");
        alice.AddData(Person.BaseData.Aliases, "Ally");

        _scene.Profile.UpdateProfile(alice);
        Assert.Equal("Ally", Assert.Single(_scene.ProfilePresenter.GetComponentsInChildren<PersonDataEntry>(true))._text.text);
    }
}
