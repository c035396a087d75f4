/*
 * Unit tests for the game's Unity components, each building objects through EngineHost and World
 * and asserting on transforms, sprites, audio calls and events. Scene tests start with World.Start
 * and mostly drive the game with World.Do taps. Isolated tests call Fresh, register glyph sprites
 * as resources, and build each component with Inactive so its fields are set before it wakes. Most
 * scene tests end with World.NoExceptions to fail on anything logged as an exception during the
 * run.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ComponentTests
{
    static GameObject Find(string name)
    {
        return EngineHost.Find(name);
    }

    static void Fresh()
    {
        EngineHost.Reset();
        EngineHost.Echo = false;
    }

    /// <summary>
    /// Builds a w by h sprite covering the whole texture, pivoted at its centre, with one pixel per
    /// unit so sizes in units equal sizes in pixels.
    /// </summary>
    static Sprite Glyph(string name, int w, int h = 2)
    {
        var s = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 1);
        s.name = name;
        return s;
    }

    // A component whose fields are set before its Awake, as the scene file would.
    static T Inactive<T>(string name, Action<T> setup, params Type[] types) where T : Component
    {
        // The object is deactivated before AddComponent, so Unity holds back Awake until
        // SetActive(true); without this, Awake would run before setup had assigned any fields.
        var go = new GameObject(name, types);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        setup(c);
        go.SetActive(true);
        return c;
    }

    static BitmapText Text(Action<BitmapText> setup)
    {
        return Inactive<BitmapText>("text", t =>
        {
            // Resources are registered under keys like "F/a", so this prefix is what lets the
            // component find them.
            t.fontPath = "F/";
            setup(t);
        });
    }

    static float[] Xs(BitmapText t)
    {
        // Null entries are skipped, so characters that get no object, such as spaces, are left out
        // of the x list.
        return t.charObjects.Where(g => g != null).Select(g => g.transform.localPosition.x).ToArray();
    }

    // The older shop strip on its own object in the running scene: five chars, cards at these x pixels.
    static ScrollController Strip(params float[] xs)
    {
        var content = new GameObject("content", typeof(RectTransform)).transform as RectTransform;
        for (int i = 0; i < xs.Length; i++)
        {
            var card = new GameObject("CharContainer" + i, typeof(RectTransform));
            card.transform.SetParent(content);
            // Cards are placed in world space at half the 1920 reference height, so only their x
            // varies.
            card.transform.position = new Vector3(xs[i], 960);
        }
        return Inactive<ScrollController>("strip", s =>
        {
            // The scaler, layout and content are assigned in setup because the component reads
            // them when it wakes.
            s.cs = s.GetComponent<CanvasScaler>();
            s.cs.referenceResolution = new Vector2(1080, 1920);
            s.contentNodeLayout = s.GetComponent<HorizontalLayoutGroup>();
            s.contentNodeLayout.spacing = 10;
            s.contentNodeTransform = content;
        }, typeof(RectTransform), typeof(ScrollRect), typeof(CanvasScaler), typeof(HorizontalLayoutGroup));
    }

    static ResizerForCamera Resizer(ResizerForCamera.ResizeType type)
    {
        return Inactive<ResizerForCamera>("r", r =>
        {
            r.GetComponent<SpriteRenderer>().sprite = Glyph("r", 4, 8);
            // A z of 7 lets the tests see that resizing leaves z untouched.
            r.transform.localScale = new Vector3(3, 3, 7);
            r.resizeType = type;
        }, typeof(SpriteRenderer));
    }

    static void AssertScale(float x, float y, float z, Transform t)
    {
        // Each axis is compared to three decimal places.
        Assert.Equal(x, t.localScale.x, 3);
        Assert.Equal(y, t.localScale.y, 3);
        Assert.Equal(z, t.localScale.z, 3);
    }

    [Fact]
    public void SoundManagerSkipsEffectsWhileSoundIsOffFadesMusicAndPlaysCharSounds()
    {
        World.Start();
        var sm = Toolbox.Instance.soundManager;
        World.Do("wait", "0.1");
        Assert.True(sm.musicGroup.playing);
        Assert.Equal(0.4f, sm.musicGroup.volume, 3);
        World.Do("tap", "play");
        Assert.Equal(1f, sm.musicGroup.volume, 3);
        InAudio.Played.Clear();
        sm.PlayCurrentCharSound();
        sm.PlayCurrentCharSuperStrikeSound();
        // Both char sounds play while sound is still enabled, which puts two entries in Played
        // before sound is turned off.
        Assert.Equal(new[] { "kid", "kid_super" }, InAudio.Played);
        World.Sp.SoundEnabled = false;
        // Reflection collects every public Play method other than PlayMusic, plus
        // StartScoreCountLoop; the count of 12 makes the test fail if a method is added or renamed
        // without this list changing.
        var effects = typeof(SoundManager).GetMethods().Where(m => m.DeclaringType == typeof(SoundManager)
            && (m.Name.StartsWith("Play") && m.Name != "PlayMusic" || m.Name == "StartScoreCountLoop")).ToArray();
        Assert.Equal(12, effects.Length);
        foreach (var m in effects)
        {
            // Parameterless methods get no arguments and the rest get coinSound; Played staying at
            // 2 shows that none of the 12 played anything while sound was off.
            m.Invoke(sm, m.GetParameters().Length == 0 ? null : new object[] { sm.coinSound });
        }
        Assert.Equal(2, InAudio.Played.Count);
        World.NoExceptions();
    }

    [Fact]
    public void SoundManagerStopsTheLoopWhileSoundIsOffAndPlaysMusicOnlyWhenEnabled()
    {
        World.Start();
        var sm = Toolbox.Instance.soundManager;
        sm.StartScoreCountLoop();
        World.Sp.SoundEnabled = false;
        // Stopping must still work after sound is switched off, or the loop would keep running.
        sm.StopScoreCountLoop();
        Assert.False(sm.scoreCountLoop.playing);
        sm.StopMusic();
        World.Sp.MusicEnabled = false;
        sm.PlayMusic();
        // With music disabled, PlayMusic leaves the group silent, but ResumeMusic below still
        // starts it.
        Assert.False(sm.musicGroup.playing);
        sm.ResumeMusic();
        Assert.True(sm.musicGroup.playing);
        sm.PauseMusic();
        Assert.False(sm.musicGroup.playing);
        World.Sp.MusicEnabled = true;
        sm.musicGroup = null;
        // A null music group must not throw.
        sm.PlayMusic();
        World.NoExceptions();
    }

    // The scene's score text, glyphs from Resources "Font/g_N", centred.
    [Fact]
    public void BitmapTextDrawsTheScoreAsCentredGlyphSprites()
    {
        World.Start();
        World.Do("tap", "play");
        var score = World.Ui.currentScoreText;
        score.Text = "10";
        EngineHost.Frame();
        Assert.Equal(new[] { "g_1", "g_0" }, score.charObjects.Select(g => g.GetComponent<SpriteRenderer>().sprite.name));
        // The two glyphs are placed symmetrically about the text's origin.
        Assert.Equal(new[] { -4f, 4f }, Xs(score));
        Assert.Equal(2, score.transform.childCount);
        World.NoExceptions();
    }

    [Fact]
    public void BitmapTextAddsSpacingAndSpacesScalesAndAlignsRight()
    {
        Fresh();
        EngineHost.RegisterResource("F/a", Glyph("a", 4));
        EngineHost.RegisterResource("F/b", Glyph("b", 4));
        var t = Text(x =>
        {
            x.spacing = 1;
            x.spaceSpacing = 3;
            x.scale = 2;
            x.xAlign = BitmapText.XAlignment.Right;
        });
        t.Text = "a b?";
        // The space gets a null slot instead of an object, and the unknown '?' gets an object with
        // no sprite.
        Assert.Null(t.charObjects[1]);
        Assert.Null(t.charObjects[3].GetComponent<SpriteRenderer>().sprite);
        // Right alignment puts the last object at x 0, and the others run leftwards in scaled
        // pixels; the null space slot is not listed.
        Assert.Equal(new[] { -17f, -5f, 0f }, Xs(t));
        // scale sets x and y of each glyph and leaves z at 1.
        Assert.Equal(new Vector3(2, 2, 1), t.charObjects[0].transform.localScale);
    }

    [Fact]
    public void BitmapTextPrefersNumberPreValuesAndCachesOnlyFoundGlyphs()
    {
        Fresh();
        EngineHost.RegisterResource("F/0", Glyph("res0", 4));
        EngineHost.RegisterResource("F/1", Glyph("res1", 4));
        var t = Text(x =>
        {
            World.Set(x, "_usePreValuesForNumbers", true);
            // The pre-value array holds only digit 0, so '0' uses pre0 and '1' falls back to the
            // resource.
            World.Set(x, "_numbersArray", new[] { Glyph("pre0", 6) });
            x.defaultText = "01";
        });
        Assert.Equal(new[] { "pre0", "res1" }, t.charObjects.Select(g => g.GetComponent<SpriteRenderer>().sprite.name));
        // Re-registering F/1 under a new sprite does not change what '1' shows, because the first
        // sprite found stays cached.
        EngineHost.RegisterResource("F/1", Glyph("new1", 4));
        EngineHost.RegisterResource("F/c", Glyph("c", 4));
        t.Text = "1c";
        Assert.Equal(new[] { "res1", "c" }, t.charObjects.Select(g => g.GetComponent<SpriteRenderer>().sprite.name));
        // Glyph centres at 2 and 6 put the left edge of the 4-wide first glyph at 0.
        Assert.Equal(new[] { 2f, 6f }, Xs(t));
    }

    // Kills fill the bar, it drains one by one, a full bar arms the strike; a hit flashes it.
    [Fact]
    public void ProgressBarFillsDrainsArmsTheStrikeAndFlashes()
    {
        World.Start();
        World.Do("tap", "play");
        var bar = World.Ui.barController;
        bar.AddProgressByKill();
        // One kill from empty gives a fill of 0.06, so a kill adds six percent.
        Assert.Equal(0.06f, bar.progressImage.fillAmount, 3);
        EngineHost.Run(0.2f);
        Assert.InRange(bar.Procent, 3f, 4f);
        InAudio.Played.Clear();
        // 97 plus a kill's six is 103, which the next assertion expects to be capped at 100.
        bar.Procent = 97;
        bar.AddProgressByKill();
        Assert.Equal(100f, bar.Procent);
        Assert.True(World.Sp.readyForSuperStrike);
        Assert.Same(bar.superBarSprite, bar.GetComponent<Image>().sprite);
        Assert.Contains("fullEnergySound", InAudio.Played);
        // A full bar does not drain: after 0.3 seconds it is still 100.
        EngineHost.Run(0.3f);
        Assert.Equal(100f, bar.Procent);
        bar.FlashBar();
        Assert.Same(bar.superProgressBarSprite, bar.progressImage.sprite);
        EngineHost.Run(0.15f);
        // The flash has ended within 0.15 seconds.
        Assert.Same(bar.regularProgressBarSprite, bar.progressImage.sprite);
        World.NoExceptions();
    }

    [Fact]
    public void ProgressBarRestartDisarmsDrainStopsAtZeroAndRepeatedFlashesExtend()
    {
        World.Start();
        World.Do("tap", "play");
        var bar = World.Ui.barController;
        bar.Procent = 100;
        // Restarting the drain disarms the strike and puts back the regular bar sprite.
        bar.StartDecrementingProgress();
        Assert.False(World.Sp.readyForSuperStrike);
        Assert.Same(bar.regularBarSprite, bar.GetComponent<Image>().sprite);
        bar.Procent = 2;
        // Two percent drains within half a second and stops at zero rather than going negative.
        EngineHost.Run(0.5f);
        Assert.Equal(0f, bar.Procent);
        bar.FlashBar();
        EngineHost.Run(0.05f);
        bar.FlashBar();
        // At 0.13 seconds after the first flash it is still showing, because the second flash at
        // 0.05 restarted its timer; it has ended 0.13 seconds after the second flash.
        EngineHost.Run(0.08f);
        Assert.Same(bar.superProgressBarSprite, bar.progressImage.sprite);
        EngineHost.Run(0.05f);
        Assert.Same(bar.regularProgressBarSprite, bar.progressImage.sprite);
        World.NoExceptions();
    }

    // Cards at the centre, halfway out and beyond the scaling range; a drag settles on char 1.
    [Fact]
    public void ScrollControllerMapsPositionToCharSnapsAfterTheDragAndScalesNearCentre()
    {
        World.Start();
        // 540 is the centre of the 1080 reference width, 648 is 108 pixels out and 900 is 360
        // pixels out.
        var s = Strip(540, 648, 900, 1000, 1100);
        EngineHost.Frame();
        var rect = s.GetComponent<ScrollRect>();
        Assert.Equal(0f, rect.horizontalNormalizedPosition);
        var cards = s.contentNodeTransform;
        // The expected scales fall from 1.5 at the centre to 1.25 at 108 pixels out, and to 1
        // beyond the scaling range.
        Assert.Equal(new[] { 1.5f, 1.25f, 1f }, Enumerable.Range(0, 3).Select(i => cards.GetChild(i).localScale.x));
        int changed = -1;
        s.onCharChangedInShop += i => changed = i;
        InAudio.Played.Clear();
        // With five chars the positions of chars are quarter steps, so 0.3 lies nearest char 1 at
        // 0.25.
        rect.horizontalNormalizedPosition = 0.3f;
        s.OnValueChanged(rect.normalizedPosition);
        Assert.Equal(1, changed);
        Assert.Equal(new[] { "sliderSound" }, InAudio.Played);
        s.OnDragEnd();
        EngineHost.Frame();
        EngineHost.Frame();
        // Two frames after the drag ends, the position is moving toward 0.25 but has not reached
        // it.
        Assert.InRange(rect.horizontalNormalizedPosition, 0.251f, 0.2999f);
        EngineHost.Run(0.1f);
        Assert.Equal(0.25f, rect.horizontalNormalizedPosition);
        Assert.Contains("master", InAudio.Played);
        World.NoExceptions();
    }

    [Fact]
    public void ScrollControllerSizesContentRoundsIndexWaitsForSlowDownAndStopsSnapOnTouch()
    {
        World.Start();
        // Char 2 of five should open at normalized position 2/4, which is 0.5.
        World.Sp.CurrentCharIndex = 2;
        var s = Strip(0, 0, 0, 0, 0);
        EngineHost.Frame();
        var rect = s.GetComponent<ScrollRect>();
        Assert.Equal(0.5f, rect.horizontalNormalizedPosition);
        Assert.Equal(1312f, s.contentNodeTransform.sizeDelta.x);
        Assert.Equal(516, s.contentNodeLayout.padding.left);
        // The expected indices equal position times four rounded to the nearest whole number: 0.13
        // gives 0.52 and so char 1, 0.62 gives 2.48 and so char 2, 0.876 gives 3.504 and so char
        // 4.
        var at = new[] { 0.125f, 0.13f, 0.62f, 0.63f, 0.876f }.Select(x =>
        {
            s.OnValueChanged(new Vector2(x, 0));
            return s.currentCharIndex;
        });
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, at);
        rect.velocity = new Vector2(30, 0);
        s.OnDragEnd();
        // While the velocity stays at 30 the snap does not start, so the position is unchanged.
        EngineHost.Run(0.2f);
        Assert.Equal(0.5f, rect.horizontalNormalizedPosition);
        rect.velocity = new Vector2(-20, 0);
        EngineHost.Frame();
        // A velocity of -20 is expected to be cleared within one frame.
        Assert.Equal(Vector2.zero, rect.velocity);
        // Touching the strip again stops any pending snap, so the position stays put.
        s.OnDragInit();
        EngineHost.Run(0.2f);
        Assert.Equal(0.5f, rect.horizontalNormalizedPosition);
        World.NoExceptions();
    }

    // What the scene's decorations, overlay, settings and screen hider do on their own.
    [Fact]
    public void SceneComponentsResizeShowOverlayWhenArmedToggleSettingsHideForPurchasesAndShowFps()
    {
        World.Start();
        // The FPS display is already drawing a label at startup.
        Assert.Contains(EngineHost.Labels, l => l.EndsWith(" fps)"));
        AssertScale(4.4f, 4.4f, 1, Find("Background").transform);
        var overlay = Find("SuperStrikeOverlay");
        AssertScale(2.475f, 4.4f, 1, overlay.transform);
        Assert.False(overlay.GetComponent<SpriteRenderer>().enabled);
        // The overlay follows readyForSuperStrike, and is re-checked every frame in both
        // directions.
        World.Sp.readyForSuperStrike = true;
        EngineHost.Frame();
        Assert.True(overlay.GetComponent<SpriteRenderer>().enabled);
        World.Sp.readyForSuperStrike = false;
        EngineHost.Frame();
        Assert.False(overlay.GetComponent<SpriteRenderer>().enabled);
        World.Do("tap", "settings");
        Assert.True(World.Ui.settButtonController.panel.activeSelf);
        World.Do("tap", "settings");
        Assert.False(World.Ui.settButtonController.panel.activeSelf);
        var anim = Find("hider").GetComponent<Animator>();
        bool hidden = false;
        // The handler reads Hide while the event is raised, so the test sees the hider set to hide
        // during the purchase and cleared after it.
        Toolbox.Instance.inAppManager.OnNeedToHideScreen += () => hidden = anim.GetBool("Hide");
        World.Do("tap", "removeads");
        Assert.True(hidden);
        Assert.False(anim.GetBool("Hide"));
        World.NoExceptions();
    }

    [Fact]
    public void ResizerCoversTheCameraInEachModeAndOverlayKeepsAspectOrSize()
    {
        Fresh();
        // The MainCamera tag is what the resizers look up as the camera to cover.
        var cam = new GameObject("cam", typeof(Camera));
        cam.tag = "MainCamera";
        var both = Resizer(ResizerForCamera.ResizeType.BothXY);
        var onlyX = Resizer(ResizerForCamera.ResizeType.OnlyX);
        var onlyY = Resizer(ResizerForCamera.ResizeType.OnlyY);
        var aspect = Resizer(ResizerForCamera.ResizeType.SaveAspect);
        var fixedSize = Inactive<OverlayController>("o1", o => o.autoResize = false, typeof(SpriteRenderer));
        var kept = Inactive<OverlayController>("o2", o =>
        {
            o.savePictureAspect = true;
            o.resizeFactor = 1;
            o.GetComponent<SpriteRenderer>().sprite = Glyph("o", 4, 8);
        }, typeof(SpriteRenderer));
        EngineHost.Frame();
        both.Resize();
        // z stays 7 in every mode; only the axes named by the mode change.
        AssertScale(1.547f, 1.375f, 7, both.transform);
        AssertScale(1.547f, 3, 7, onlyX.transform);
        AssertScale(3, 1.375f, 7, onlyY.transform);
        // SaveAspect applies the larger of the two factors, 1.547, to both axes so the sprite
        // still covers the view.
        AssertScale(1.547f, 1.547f, 7, aspect.transform);
        // With autoResize off the overlay keeps its unit scale and still ends up enabled.
        AssertScale(1, 1, 1, fixedSize.transform);
        AssertScale(1.406f, 1.406f, 1, kept.transform);
        Assert.True(fixedSize.GetComponent<SpriteRenderer>().enabled);
        World.NoExceptions();
    }

    [Fact]
    public void ButtonsMoveTheirLabelDimWhenDisabledAndShowTheCurrentChar()
    {
        World.Start();
        var mover = Find("play").GetComponent<ButtonObjectsMover>();
        var label = (RectTransform)Find("playlabel").transform;
        var steps = new Action[] { mover.OnButtonDown, mover.OnPointerExit, mover.OnPointerEnter, mover.OnButtonUp, mover.OnPointerEnter };
        // Pressing moves the label down 8, leaving restores it, re-entering while pressed moves it
        // again, releasing restores it, and entering after release does nothing.
        Assert.Equal(new[] { -8f, 0f, -8f, 0f, 0f }, steps.Select(step =>
        {
            step();
            return label.anchoredPosition.y;
        }));
        var buy = World.Ui.buyCoinsButtonController;
        buy.gameObject.SetActive(true);
        EngineHost.Frame();
        // A disabled buy button shows its text at half alpha.
        Assert.Equal(0.5f, World.Get<Text>(buy, "_text").color.a);
        World.Get<Image>(buy, "_pic").color = new Color(1, 0, 0, 0.5f);
        buy.Enabled = true;
        // Enabling restores full alpha but keeps the image's red colour.
        Assert.Equal(new Color(1, 0, 0, 1), World.Get<Image>(buy, "_pic").color);
        Assert.True(World.Get<Button>(buy, "_button").interactable && World.Get<EventTrigger>(buy, "_eventTrigger").enabled);
        buy.Enabled = false;
        Assert.False(World.Get<Button>(buy, "_button").interactable || World.Get<EventTrigger>(buy, "_eventTrigger").enabled);
        World.Sp.CurrentCharIndex = 1;
        World.Ui.shopButtonController.UpdatePicture();
        var shop = Find("shop");
        // The shop button takes both its normal and pressed sprites from the current char's data.
        Assert.Same(World.Sp.chars[1].shopButton, shop.GetComponent<Image>().sprite);
        Assert.Same(World.Sp.chars[1].shopButtonTapped, shop.GetComponent<Button>().spriteState.pressedSprite);
        World.NoExceptions();
    }

    [Fact]
    public void ScreenHiderReportsAnimationEndsAndLetsGoOfPurchaseEventsWhenDisabled()
    {
        World.Start();
        var hider = Find("hider").GetComponent<ScreenHiderController>();
        var anim = hider.GetComponent<Animator>();
        // Sent before anyone subscribes, so an animation end with no listeners must not throw.
        hider.gameObject.SendMessage("ScreenHided");
        string ends = "";
        hider.OnHideComplete += () => ends += "hide ";
        hider.OnUnHideComplete += () => ends += "unhide";
        hider.gameObject.SendMessage("ScreenHided");
        hider.gameObject.SendMessage("ScreenUnhided");
        Assert.Equal("hide unhide", ends);
        hider.gameObject.SetActive(false);
        anim.SetBool("Hide", true);
        // With the hider inactive, a purchase no longer changes its Animator, since it has let go
        // of the purchase events.
        Toolbox.Instance.inAppManager.BuyRemoveAds();
        Assert.True(anim.GetBool("Hide"));
        hider.gameObject.SetActive(true);
        // Quitting with the hider active again must not throw.
        EngineHost.Quit();
        World.NoExceptions();
    }

    [Fact]
    public void TutorialShowsOneHandAtATimeAndHidesAll()
    {
        World.Start();
        var tutorial = World.Gm.tutorialShadowCtrl;
        var shadow = World.Get<GameObject>(tutorial, "_tutorialShadow");
        tutorial.ShowTutorialLeft();
        // Showing a second hand replaces the first, so only HandUp remains as a child.
        tutorial.ShowTutorialUp();
        EngineHost.Frame();
        Assert.True(shadow.activeSelf);
        var hand = Assert.Single(Enumerable.Range(0, tutorial.transform.childCount).Select(tutorial.transform.GetChild));
        Assert.Equal("HandUp(Clone)", hand.name);
        Assert.Equal(new Vector3(0, 32), hand.position);
        tutorial.HideAllTutorial();
        // Hiding twice in a row must not throw.
        tutorial.HideAllTutorial();
        EngineHost.Frame();
        Assert.Equal(0, tutorial.transform.childCount);
        Assert.False(shadow.activeSelf);
        World.NoExceptions();
    }

    [Fact]
    public void LilyBobsCoinGoesAfterItsTimeAndFpsLabelIsSmoothed()
    {
        World.Start();
        var coin = UnityEngine.Object.Instantiate(World.Gm.coinPrefab);
        coin.GetComponent<DestroyOverTime>().time = 0.5f;
        // The coin lasts its 0.5 seconds: still there at 0.45 and gone by 0.55.
        EngineHost.Run(0.45f);
        Assert.True(coin != null);
        EngineHost.Run(0.1f);
        Assert.True(coin == null);
        EngineHost.Run(2.5f);
        var lily = Find("SpaceLily").transform;
        // The lily's y follows sin of the game time, and x stays at 0.
        Assert.Equal(Mathf.Sin(Time.time), lily.position.y, 4);
        Assert.Equal(0f, lily.position.x);
        var deep = new GameObject("DeepLily", typeof(SpaceLilyController)).transform;
        deep.position = new Vector3(1, 2, 5);
        EngineHost.Frame();
        // A lily moves only in y, so a z of 5 survives a frame.
        Assert.Equal(5f, deep.position.z);
        // The first frames run at 60 fps, about 16.7 ms each.
        Assert.Contains("16.7 ms (60 fps)", EngineHost.Labels);
        EngineHost.Frame(0.1f);
        // After one 0.1 second frame the label reads 25.0 ms, which is 16.7 plus a tenth of the
        // 83.3 ms gap to 100 ms; 1000 divided by 25 gives the 40 fps.
        Assert.Contains("25.0 ms (40 fps)", EngineHost.Labels);
        World.NoExceptions();
    }

    [Fact]
    public void SizeArithmeticGetOrAddComponentAndMyDebug()
    {
        Fresh();
        Size a = new Size(3, 4), b = new Size(1, 2);
        Assert.True(a + b == new Size(4, 6) && a - b == new Size(2, 2) && -a == new Size(-3, -4));
        // Division is per field in floats: 3/2 gives 1.5 and 4/2 gives 2.
        Assert.True(a * 2 == new Size(6, 8) && 2 * a == new Size(6, 8) && a / 2 == new Size(1.5f, 2));
        // Equals returns false for a non-Size argument instead of throwing.
        Assert.True(a != b && a.Equals(new Size(3, 4)) && !a.Equals("3x4") && Size.zero == new Size(0, 0));
        var go = new GameObject("g");
        var sr = go.transform.GetOrAddComponent<SpriteRenderer>();
        // A second call returns the existing component instead of adding another.
        Assert.Same(sr, go.transform.GetOrAddComponent<SpriteRenderer>());
        UnityEngine.Object.Destroy(sr);
        EngineHost.Frame();
        // Once the destroyed component is gone after a frame, a fresh one is added.
        var again = go.transform.GetOrAddComponent<SpriteRenderer>();
        Assert.True(again != null && !ReferenceEquals(sr, again));
        MyDebug.Log("l");
        MyDebug.LogRed("r");
        MyDebug.LogBlue("b");
        MyDebug.LogGreen("g");
        MyDebug.LogWhite("w");
        MyDebug.LogGray("y");
        // Each coloured log variant records the same text as plain Log, in call order.
        Assert.Equal(new[] { "l", "r", "b", "g", "w", "y" }, EngineHost.Log);
    }

    [Fact]
    public void SizeComparesBothFieldsExactlyAndDividesByZeroToInfinity()
    {
        Size a = new Size(1, 2), c = new Size(1, 3);
        Assert.True(a != c);
        Assert.False(a == c || a.Equals(c));
        // 2.0000002f is a different float from 2, so comparison is exact, with no tolerance.
        Assert.True(a != new Size(1, 2.0000002f));
        // Dividing by zero follows float rules, so a height of 2 becomes positive infinity.
        Assert.Equal(float.PositiveInfinity, (a / 0).height);
    }
}
