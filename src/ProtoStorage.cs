/*
 * Keeps a fixed pool of Protuberance objects instantiated from the Protuberance resource and
 * parented under this storage. Start fills the pool to ProtuberanceCount, ActivateProto hands out
 * the first free instance, and DeactivateProto puts an instance back on the free list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProtoStorage : MonoBehaviour
{
    public int ProtuberanceCount = 25;

    private Protuberance[] _allProtos;
    private List<Protuberance> _inactiveProtos = new List<Protuberance>();

    public void CreateStorage(int count)
    {
        var emptyProto = (GameObject)Resources.Load("Protuberance");
        _allProtos = new Protuberance[count];
        for (int i = 0; i < _allProtos.Length; ++i)
        {
            var protoGO = (GameObject)Instantiate(emptyProto);
            var proto = protoGO.GetComponent<Protuberance>();
            proto.protoStorage = this;
            proto.transform.parent = this.transform;
            _inactiveProtos.Add(proto);
            _allProtos[i] = proto;
        }
    }

    /// <summary>
    /// Returns the storage already in the scene, or creates one. A new storage fills its pool only
    /// in Start, so the pool is empty until then.
    /// </summary>
    public static ProtoStorage FindOrCreateStorage()
    {
        var ps = (ProtoStorage) FindObjectOfType(typeof(ProtoStorage));
        if (ps)
            return ps;

        var protoGO = new GameObject("ProtoStorage");
        ps = protoGO.AddComponent<ProtoStorage>();
        return ps;
    }

    void Start()
    {
        CreateStorage(ProtuberanceCount);
    }

    public void ActivateProto(Color clr, Transform parent)
    {
        // With no free instance the request is dropped.
        if (_inactiveProtos.Count == 0)
            return;

        _inactiveProtos[0].Activate(clr, parent); //connect

        _inactiveProtos.RemoveAt(0);
    }

    public void DeactivateProto(Protuberance proto)
    {
        // Returned instances go to the end while ActivateProto takes from the front, so the free
        // list is used first in, first out.
        _inactiveProtos.Add(proto);
    }
}
