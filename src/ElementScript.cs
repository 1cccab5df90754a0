/// <summary>
/// A prop beside the road taken from the current kit: small, large, or moving in from the side.
/// </summary>
public class ElementScript : SpawnObject
{
    public PropType type;

    // Id 0 takes a random prop of the type, any other id the kit's prop id - 1; with no prop the object goes.
    public void InitId(int id)
    {
        Kit kit = GameUtilities.engine.CurrentKit;
        switch (type)
        {
            case PropType.PropLarge:
                elem = id == 0 ? kit.RandomPropLarge() : kit.SpecificPropLarge(id - 1);
                break;
            case PropType.PropMoving:
                sideElement = true;
                elem = id == 0 ? kit.RandomPropMoving() : kit.SpecificPropMoving(id - 1);
                break;
            default:
                elem = id == 0 ? kit.RandomPropSmall() : kit.SpecificPropSmall(id - 1);
                break;
        }
        if (elem == null)
        {
            Destroy(gameObject);
            return;
        }
        InitGraphic();
        InitMetadata();
    }
}
