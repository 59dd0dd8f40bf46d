/// <summary>
/// Serializable pairing of a scene and a navigation state with a help panel, used both as a lookup
/// entry and as the record of a spawned panel.
/// </summary>
[System.Serializable]
public class HelpScreenDict {
    public SolmebexScenes scene;
    public NavigationState state;
    public HelpCanvasItem canvasItem;

    public HelpScreenDict(SolmebexScenes scene, NavigationState state, HelpCanvasItem canvasItem) {
        this.scene = scene;
        this.state = state;
        this.canvasItem = canvasItem;
    }
}
