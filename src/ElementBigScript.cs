/// <summary>
/// A giant element far beside the road, the current kit's giant of the given index.
/// </summary>
public class ElementBigScript : SpawnObject
{
    public void InitId(int index)
    {
        elem = GameUtilities.engine.CurrentKit.SpecificGiantElement(index);
        if (elem == null)
        {
            Destroy(gameObject);
            return;
        }
        InitGraphic();
        InitMetadata();
    }
}
