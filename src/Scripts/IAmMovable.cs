using UnityEngine;

/**
Implemented by objects that may be moved around using the move interaction
*/
public interface IAmMovable
{
    public PropHandle GetHandle();

    public GameObject GetGameObject();

    /**
		Technical workaround for allowing super-tool access.
		*/
    public bool isSuperAccessable()
    {
        return false;
    }
}
