// Stand-in for an outside sprite manager: demo.cs only declares fields of these types.
public class Sprite { }

public class LinkedSpriteManager { }
