// The host's part of the start: builds in code the objects of the two scenes the scripts expect,
// as the engine would load them, and registers them. Art is blank: named empty sprites and
// materials, and a blank white eraser brush.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PaperPlaneTools;

/// <summary>
/// Each builder runs under the scene name it is registered with. Objects are created with their
/// components and then wired field by field.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The lambda captures quickSplash, so which splash is built is fixed at registration.
    /// </summary>
    public static void Register(bool quickSplash)
    {
        Engine.RegisterScene("Loader", () => BuildLoader(quickSplash));
        Engine.RegisterScene("Main", BuildMain);
    }

    // ---- Loader: the splash ----

    static void BuildLoader(bool quickSplash)
    {
        // The splash canvas is a child of the loader camera, and the three images are children of
        // the canvas.
        GameObject loaderCamera = Node("Loader Camera", null, typeof(Camera));
        Transform canvas = UINode("Splash Canvas", loaderCamera.transform, typeof(Canvas)).transform;
        Image background = AddImage("Splash Background", canvas, "splash background");
        Image studioLogo = AddImage("Studio Logo", canvas, "studio logo");
        Image festivalLogo = AddImage("Festival Logo", canvas, "festival logo");
        // Both splashes have the same fields.
        dynamic loader = loaderCamera.AddComponent(quickSplash ? typeof(LoaderTest) : typeof(Loader));
        // Each material is named after the logo image it is set beside. Because loader is dynamic,
        // these field names are resolved at run time for whichever class was added.
        loader.talnotiaMaterial = NewMaterial("Studio Logo");
        loader.fumettoMaterial = NewMaterial("Festival Logo");
        loader.backgroundImage = background;
        loader.talnotiaImage = studioLogo;
        loader.fumettoImage = festivalLogo;
    }

    // ---- Main: the level, the ball, the cameras, sound, services and the UI ----

    static void BuildMain()
    {
        // The level first: FileHandler must be ready when Game starts the first load.
        GameObject levelObject = Node("Level", null, typeof(FileHandler), typeof(Level), typeof(SpriteRenderer));
        SpriteRenderer levelRenderer = levelObject.GetComponent<SpriteRenderer>();
        levelRenderer.color = new Color(0.1f, 0.1f, 0.1f);
        levelRenderer.sharedMaterial = NewMaterial("Level");
        Level level = levelObject.GetComponent<Level>();
        // A 40×40 white texture. Level gets an empty array of brush textures.
        level.eraserTexture = BlankTexture("Eraser Brush", 40, 40);
        level.brushTextures = new Texture2D[0];

        // These are created after Level, in this order, as the comment above requires.
        Node("Game", null, typeof(Game));
        Node("Targets", null, typeof(Targets));
        Player player = BuildPlayer();
        BuildControls();
        BuildEraser();
        BuildShotPreview();

        // The MainCamera tag makes this the camera Camera.main returns, which Host's look command
        // uses to place the ball and targets.
        GameObject mainCamera = Node("Main Camera", null, typeof(Camera), typeof(CameraManager));
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0, 0, -10);
        mainCamera.GetComponent<Camera>().orthographicSize = 8;
        // CameraManager gets the player's transform as its target.
        mainCamera.GetComponent<CameraManager>().targetTransform = player.transform;

        DrawCamera drawCamera = Node("Draw Camera", null, typeof(Camera), typeof(DrawCamera)).GetComponent<DrawCamera>();
        // The draw camera sits at z = -20, behind the main camera at -10.
        drawCamera.transform.position = new Vector3(0, 0, -20);
        drawCamera.drawCanvasTransform = Node("Draw Canvas", null, typeof(MeshRenderer)).transform;
        drawCamera.drawCanvasForegroundTransform = Node("Draw Canvas Foreground", null, typeof(MeshRenderer)).transform;
        // Each chained assignment gives the renderer and the DrawCamera field the same new
        // material.
        drawCamera.canvasBackgroundMaterial = drawCamera.drawCanvasTransform.GetComponent<Renderer>().sharedMaterial = NewMaterial("Draw Canvas");
        drawCamera.canvasForegroundMaterial = drawCamera.drawCanvasForegroundTransform.GetComponent<Renderer>().sharedMaterial = NewMaterial("Draw Canvas Foreground");
        // The clear quad is a child of the draw camera.
        drawCamera.clearRenderer = Node("Clear Quad", drawCamera.transform, typeof(MeshRenderer)).GetComponent<Renderer>();
        // DrawCamera uses the same SpriteRenderer as the Level object.
        drawCamera.levelSpriteRenderer = levelRenderer;
        drawCamera.defaultClearColor = Color.white;
        // White with zero alpha.
        drawCamera.invisibleLineColor = new Color(1, 1, 1, 0);
        drawCamera.hiddenSpotsColor = new Color(0.9f, 0.9f, 0.9f);

        // The dot overlay gets its own "Dot Grid" material.
        Node("Dot Overlay", null, typeof(MeshRenderer), typeof(DotOverlay)).GetComponent<Renderer>().sharedMaterial = NewMaterial("Dot Grid");
        BuildSoundManager();

        Node("Ads", null, typeof(Ads));
        Node("Analytics", null, typeof(AnalyticsManager));
        // RateBoxPrefabScript and RateGame share one object.
        Node("Rate Game", null, typeof(RateBoxPrefabScript), typeof(RateGame));
        Node("In-App Purchases", null, typeof(InAppPurchases));
        // This colour is the one MainColor holds for marking the current explorer line.
        Node("Main Color", null, typeof(MainColor)).GetComponent<MainColor>().selectColor = new Color(1f, 0.9f, 0.4f);
        Node("Screen Rotation", null, typeof(ScreenRotation));
        Node("Development Tools", null, typeof(DevelopmentTools), typeof(Safe));

        // The canvas is built last and takes the player for the ball HUD.
        BuildCanvas(player);
    }

    static Player BuildPlayer()
    {
        GameObject playerObject = Node("Player", null, typeof(Player));
        // The ball starts three units below the origin.
        playerObject.transform.position = new Vector3(0, -3, 0);
        Player player = playerObject.GetComponent<Player>();
        // Paint particles are parented under Rotate Particles, so they follow any turn of that
        // child.
        player.rotateParticlesParent = Node("Rotate Particles", playerObject.transform).transform;
        GameObject paint = Node("Paint Particles", player.rotateParticlesParent, typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(PaintParticles));
        paint.GetComponent<Renderer>().sharedMaterial = NewMaterial("Paint Particles");
        // The collision particles are a root object, not a child of the player, so they do not
        // move with the ball.
        player.collisionParticleSystem = Node("Collision Particles", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
        // The colour dot, its outline and the eraser sprite are all children of the player.
        player.colorDotSprite = AddSprite("Color Dot", playerObject.transform, "color dot");
        player.colorDotOutline = AddSprite("Dot Outline", playerObject.transform, "dot outline");
        player.eraserSprite = AddSprite("Eraser Sprite", playerObject.transform, "eraser");
        Node("Trail", playerObject.transform, typeof(TrailRenderer), typeof(Trail));
        return player;
    }

    static void BuildControls()
    {
        GameObject controls = Node("Controls", null, typeof(Controls));
        AddSprite("Drag Circle", controls.transform, "drag circle").gameObject.AddComponent<DragCircle>();
        // This finds the drag circle's renderer, because Controls is created without a
        // SpriteRenderer.
        controls.GetComponentInChildren<SpriteRenderer>().sharedMaterial = NewMaterial("Drag Circle");
    }

    static void BuildEraser()
    {
        Eraser eraser = Node("Eraser", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(Eraser)).GetComponent<Eraser>();
        eraser.sphereBrushRenderer = Node("Sphere Brush", eraser.transform, typeof(MeshRenderer)).GetComponent<Renderer>();
        // The cursor field and the cursor transform field point at the same new child.
        eraser.cursor = Node("Cursor", eraser.transform);
        eraser.cursorTransform = eraser.cursor.transform;
        eraser.areaRenderer = AddSprite("Eraser Area", eraser.transform, "eraser area");
    }

    static void BuildShotPreview()
    {
        ShotPreview preview = Node("Shot Preview", null, typeof(LineRenderer), typeof(ShotPreview)).GetComponent<ShotPreview>();
        preview.material = NewMaterial("Shot Preview");
        // A 1×1 white texture.
        preview.texture = BlankTexture("Dotted Line", 1, 1);
        preview.uiTransform = Node("Arrow", preview.transform).transform;
        preview.circle = Node("Circle", preview.transform).transform;
    }

    static void BuildSoundManager()
    {
        GameObject sound = Node("Sound Manager", null);
        // The four sources are created in this order, so Eraser Sound is child index 3.
        foreach (string source in new[] { "Music", "SFX", "SFX Pitched", "Eraser Sound" })
            Node(source, sound.transform, typeof(AudioSource));
        // Depends on the order above. Reordering the list changes which source loops the eraser
        // clip.
        AudioSource eraserSound = sound.transform.GetChild(3).GetComponent<AudioSource>();
        // The cast with as gives null when the resource is missing or is not an AudioClip.
        eraserSound.clip = Resources.Load("SFX/eraser_loop") as AudioClip;
        eraserSound.loop = true;
        // SoundManager is added after its four child sources exist and the eraser source is set
        // up.
        SoundManager manager = sound.AddComponent<SoundManager>();
        // Indices 0-3, 5 and 11 are fixed in the code, 4 and 6-8 are SoundId's.
        manager.sfxClipNames = new[] { "hit", "shot", "toggle", "click", "collide", "lines", "eraser_in", "eraser_out", "pinball", "", "", "tap" };
        // One music clip.
        manager.musicClipNames = new[] { "music" };
    }

    // ---- the canvas: three sliding screens, the energy display and the dialog ----

    static void BuildCanvas(Player player)
    {
        // The canvas carries the raycaster, the area scaling and the Menu that the buttons below
        // call into.
        GameObject canvas = UINode("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster), typeof(SaveAreaScaler), typeof(SafeArea), typeof(Menu));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Menu menu = canvas.GetComponent<Menu>();
        GameObject screens = UINode("Screens", canvas.transform);
        // The screens parent gets the "ScreenRect" tag.
        screens.tag = "ScreenRect";

        // Screen 0: play.
        Transform play = UINode("Play Screen", screens.transform).transform;
        // Tools sits on the play screen, and the pen and eraser buttons call it.
        Tools tools = UINode("Tools", play, typeof(Tools)).GetComponent<Tools>();
        // Label id -1 gives no label, so the press command can reach this button only by its name,
        // "Pen".
        menu.penButtonObject = AddButton("Pen", play, tools.SelectPen, -1, "filled circle").gameObject;
        Button eraserButton = AddButton("Eraser", play, tools.ToggleTool, -1, "outlined circle");
        menu.eraseButtonObject = eraserButton.gameObject;
        // Tools and Menu hold the same two Button objects.
        tools.penButton = menu.penButtonObject.GetComponent<Button>();
        tools.eraserButton = eraserButton;
        // The eraser icon is an Image child of the eraser button, so it adds no label text.
        tools.eraserIcon = AddImage("Eraser Icon", eraserButton.transform, "eraser desaturated");
        // Each NewSprite call makes a new sprite. These four share names with the button sprites
        // but are separate objects.
        tools.filledCircle = NewSprite("filled circle");
        tools.outlinedCircle = NewSprite("outlined circle");
        tools.eraser = NewSprite("eraser");
        tools.eraserDesaturated = NewSprite("eraser desaturated");
        // Undo opens the undo dialog, while Restore Drawing calls UndoHandler directly.
        menu.undoButtonObject = AddButton("Undo", play, menu.ShowUndoDialog, -1, "undo").gameObject;
        AddButton("Restore Drawing", play, menu.UndoHandler, -1, "restore");
        AddButton("Menu", play, menu.ToggleMenuHandler, -1, "menu");
        GameObject energyDisplay = UINode("Energy Display", play);
        menu.energyObject = energyDisplay;
        // The eraser hint is a child of the eraser button, so it slides with the play screen.
        UINode("Eraser Hint", eraserButton.transform, typeof(Image), typeof(EraserHint)).GetComponent<Image>().sprite = NewSprite("eraser hint");
        // The HUD follows the player's transform, offset by (0, 0.06).
        hudPosition hud = UINode("Ball HUD", energyDisplay.transform, typeof(Image), typeof(hudPosition)).GetComponent<hudPosition>();
        hud.targetTransform = player.transform;
        hud.offset = new Vector2(0, 0.06f);
        hud.GetComponent<Image>().sprite = NewSprite("energy ring");

        // Energy sits on the canvas itself, not in a screen, while its circles and texts sit in
        // the play screen's energy display.
        Energy energy = UINode("Energy", canvas.transform, typeof(Energy)).GetComponent<Energy>();
        energy.redColor = new Color(1, 0.3f, 0.3f);
        energy.energyCircle = AddImage("Energy Circle", energyDisplay.transform, "energy circle");
        energy.energyCircleFull = AddImage("Energy Circle Full", energyDisplay.transform, "energy circle full");
        energy.text = AddText("Energy Text", energyDisplay.transform);
        energy.energyCircleHUD = hud.GetComponent<Image>();
        energy.hudText = AddText("Ball HUD Text", hud.transform);

        // Screen 1: the file explorer.
        Transform explorer = UINode("Explorer Screen", screens.transform).transform;
        // Text id 36 comes from the language file.
        AddText("Explorer Title", explorer, 36);
        FileExplorer fileExplorer = UINode("File Explorer", explorer, typeof(ScrollRect), typeof(FileExplorer)).GetComponent<FileExplorer>();
        fileExplorer.viewPort = (RectTransform)UINode("Viewport", fileExplorer.transform).transform;
        // Viewport and content are nested in that order. The content also serves as the parent for
        // new lines.
        fileExplorer.content = (RectTransform)UINode("Content", fileExplorer.viewPort).transform;
        fileExplorer.contentParent = fileExplorer.content;
        // The line is built as a separate root object, not inside the explorer.
        fileExplorer.fileLinePrefab = BuildFileLine();
        Button moveUp = AddButton("Move Up", explorer, fileExplorer.MoveUp, -1, "move up");
        Text moveUpText = AddText("Move Up Text", moveUp.transform);
        // A fixed ".." with no language id.
        moveUpText.text = "..";
        fileExplorer.moveUpUIElements = new MaskableGraphic[] { moveUp.image, moveUpText };
        fileExplorer.moveUpPlaceholder = UINode("Move Up Placeholder", explorer);
        // Label id 7 is also the options title's id, so both show the same text.
        AddButton("Options", explorer, menu.ToggleOptionsHandler, 7);
        // Calls the same ToggleMenuHandler as the play screen's Menu button.
        menu.closeMenuButtonObject = AddButton("Close Menu", explorer, menu.ToggleMenuHandler, -1, "close").gameObject;

        // Screen 2: options.
        Transform options = UINode("Options Screen", screens.transform).transform;
        AddText("Options Title", options, 7);
        AddToggle("Sound", options, UIToggle.ToggleType.SFX, 5);
        AddToggle("Share Data", options, UIToggle.ToggleType.SHARE_DATA, 6);
        AddUIButton("Rate", options, UIButton.ToggleType.RATE, 11);
        UIButton purchase = AddUIButton("Purchase", options, UIButton.ToggleType.PURCHASE, 13);
        // Id 32, left in its own case rather than upper-cased.
        purchase.restoreText = AddText("Restore Hint", purchase.transform, 32, false).gameObject;
        AddUIButton("More Games", options, UIButton.ToggleType.MORE_GAMES, 14);
        AddUIButton("Festival", options, UIButton.ToggleType.FUMETTO, 35);
        MenuStatusText status = AddText("Status", options).gameObject.AddComponent<MenuStatusText>();
        // The status text has two ids: 27, and 28 in the field for the unlocked state.
        status.textID = 27;
        status.textIDUnlocked = 28;
        // Back calls the same handler as the explorer's Options button.
        AddButton("Back", options, menu.ToggleOptionsHandler, 18);

        // The array order sets the screen indices: play 0, explorer 1, options 2.
        menu.screens = new[] { (RectTransform)play, (RectTransform)explorer, (RectTransform)options };
        // Built last, the dialog is the canvas's last child, so UI draws it above the screens. In
        // Host's press command it also wins over any same-named button earlier in the walk.
        BuildDialog(canvas.transform);
    }

    static GameObject BuildFileLine()
    {
        // Built with no parent, so the line is a root object of its own.
        GameObject lineObject = UINode("File Line", null, typeof(Image), typeof(Button), typeof(FileExplorerLine));
        FileExplorerLine line = lineObject.GetComponent<FileExplorerLine>();
        line.background = lineObject.GetComponent<Image>();
        line.lineText = AddText("Line Text", lineObject.transform);
        line.landscapeIcon = AddImage("Landscape Icon", lineObject.transform, null);
        line.portraitIcon = AddImage("Portrait Icon", lineObject.transform, null);
        line.crownImage = AddImage("Crown", lineObject.transform, null);
        line.crownInactive = NewSprite("crown inactive");
        line.crownActive = NewSprite("crown");
        line.lockIcon = NewSprite("lock");
        line.trashIcon = NewSprite("trash");
        line.fumettoIcon = NewSprite("festival");
        line.fileIcon = NewSprite("file");
        line.folderIcon = NewSprite("folder");
        line.hiddenFolderIcon = NewSprite("hidden folder");
        line.computerFolderIcon = NewSprite("computer folder");
        // A click on the line calls its ButtonHandler.
        lineObject.GetComponent<Button>().onClick.AddListener(line.ButtonHandler);
        Engine.MakePrefab(lineObject);
        return lineObject;
    }

    static void BuildDialog(Transform canvas)
    {
        Dialog dialog = UINode("Dialog", canvas, typeof(Dialog)).GetComponent<Dialog>();
        dialog.backgroundImage = AddImage("Dialog Background", dialog.transform, null);
        // The background and the box start inactive, so Host's look and press skip them and their
        // buttons until they are shown.
        dialog.backgroundImage.gameObject.SetActive(false);
        GameObject box = UINode("Dialog Box", dialog.transform, typeof(Image));
        box.SetActive(false);
        dialog.dialogParent = box.transform;
        dialog.dialogText = AddText("Dialog Text", box.transform);
        // No sprite and no label id. The three buttons are matched by name, "Button 1" to "Button
        // 3".
        dialog.button1 = AddButton("Button 1", box.transform, dialog.HitButton1, -1, null);
        dialog.button2 = AddButton("Button 2", box.transform, dialog.HitButton2, -1, null);
        dialog.button3 = AddButton("Button 3", box.transform, dialog.HitButton3, -1, null);
        foreach (Button b in new[] { dialog.button1, dialog.button2, dialog.button3 })
            AddText(b.name + " Label", b.transform);
    }

    static void AddToggle(string name, Transform parent, UIToggle.ToggleType type, int labelId)
    {
        // The switch is a child of its label text. The press command finds it by the row's name,
        // such as "Sound".
        Transform row = AddText(name + " Label", parent, labelId).transform;
        GameObject switchObject = UINode(name, row, typeof(Image), typeof(Button), typeof(UIToggle));
        UIToggle toggle = switchObject.GetComponent<UIToggle>();
        toggle.toggleType = type;
        toggle.activeColor = new Color(0.3f, 0.8f, 0.4f);
        toggle.inactiveColor = new Color(0.7f, 0.7f, 0.7f);
        toggle.toggleImage = AddImage(name + " Knob", switchObject.transform, "knob");
        // The knob sits 40 pixels right of the switch centre.
        toggle.toggleImage.rectTransform.anchoredPosition = new Vector2(40, 0);
        switchObject.GetComponent<Button>().onClick.AddListener(toggle.Toggle);
    }

    static UIButton AddUIButton(string name, Transform parent, UIButton.ToggleType type, int labelId)
    {
        // No listener here. UIButton's handler is added once the component exists.
        Button button = AddButton(name, parent, null, labelId);
        UIButton uiButton = button.gameObject.AddComponent<UIButton>();
        uiButton.toggleType = type;
        button.onClick.AddListener(uiButton.ButtonHandler);
        return uiButton;
    }

    // ---- building blocks ----

    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        // The components are added when the object is created, and the parent is set afterwards.
        GameObject go = new GameObject(name, components);
        // SetParent with one argument keeps the world position, so a child made at the origin
        // stays at the world origin, not at its parent's position.
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static GameObject UINode(string name, Transform parent, params Type[] components)
    {
        // Puts RectTransform first. UINode("X", p, typeof(Image)) creates the components
        // [RectTransform, Image].
        Type[] withRect = new Type[components.Length + 1];
        withRect[0] = typeof(RectTransform);
        components.CopyTo(withRect, 1);
        return Node(name, parent, withRect);
    }

    // A button with an optional sprite and an optional label whose text comes from the language
    // file.
    static Button AddButton(string name, Transform parent, UnityAction onClick, int labelId, string sprite = null)
    {
        Button button = UINode(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        // A null sprite name leaves the button without a sprite.
        button.image.sprite = sprite == null ? null : NewSprite(sprite);
        if (onClick != null) button.onClick.AddListener(onClick);
        // A label is added only for an id of 0 or more, and its text comes from the language file.
        if (labelId >= 0) AddText(name + " Label", button.transform, labelId);
        return button;
    }

    static Text AddText(string name, Transform parent, int textId = -1, bool upperCase = true)
    {
        GameObject go = UINode(name, parent, typeof(Text));
        // Every text starts black.
        go.GetComponent<Text>().color = Color.black;
        if (textId >= 0)
        {
            // UITextLanguage is added only when an id is given. Without one the text stays as set
            // in code.
            UITextLanguage language = go.AddComponent<UITextLanguage>();
            language.ID = textId;
            language.upperCase = upperCase;
        }
        return go.GetComponent<Text>();
    }

    static Image AddImage(string name, Transform parent, string sprite)
    {
        Image image = UINode(name, parent, typeof(Image)).GetComponent<Image>();
        // A null name leaves no sprite, and Host's look skips images without one.
        image.sprite = sprite == null ? null : NewSprite(sprite);
        return image;
    }

    static SpriteRenderer AddSprite(string name, Transform parent, string sprite)
    {
        SpriteRenderer renderer = Node(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        renderer.sprite = NewSprite(sprite);
        return renderer;
    }

    static Sprite NewSprite(string name)
    {
        // The sprite covers the whole 1×1 texture, with its pivot at the centre.
        Sprite sprite = Sprite.Create(BlankTexture(name, 1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static Texture2D BlankTexture(string name, int width, int height)
    {
        Texture2D texture = new Texture2D(width, height) { name = name };
        // One entry per pixel: 40×40 gives 1600, all white.
        Color[] white = new Color[width * height];
        Array.Fill(white, Color.white);
        texture.SetPixels(white);
        return texture;
    }

    static Material NewMaterial(string name)
    {
        // Every material uses the "Sprites/Default" shader and differs only by name.
        Material material = new Material(Shader.Find("Sprites/Default"));
        material.name = name;
        return material;
    }
}
