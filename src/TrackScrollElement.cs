/*
 * Scroll element whose Init passes its number and Playtrack to TrackLists.
 */
using UnityEngine;

public class TrackScrollElement : ScrollElement {

    [SerializeField] TrackLists list;
    [SerializeField] Playtrack pt;

    public override void Init(int number) {
        list.InitNumber(number, pt);
    }
}
