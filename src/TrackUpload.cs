/*
 * Shares a local track: shareTrack shows the no-internet popup when offline, otherwise the waiting
 * popup, and starts upload. upload sends a copy of the .seq with a "Shared" header, written to
 * upload.seq and deleted after the call, together with the .seb. On error it shows popup "12.1"
 * and leaves the local files as they were. On success the trimmed answer is the new id, under
 * which the .seq and .seb are written before the old files are deleted.
 */
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Shares a local track: uploads its .seq (marked shared) and .seb, then keeps the local copy under the id the server
/// gave, as a downloaded shared track.
/// </summary>
class TrackUpload : MonoBehaviour
{
    public CreatorLibrary ui;

    public void shareTrack(Playtrack pt)
    {
        if (!SocialInitialization.isInternet())
        {
            ui.noInternetPopUp.SetActive(true);
            return;
        }
        ui.downloadingPopUp.SetActive(true);
        StartCoroutine(upload(pt));
    }

    IEnumerator upload(Playtrack pt)
    {
        string dir = Application.persistentDataPath + "/";
        SequenceParser sp = new SequenceParser();
        sp.readSEQ(dir + pt.getSEQFile());
        // The header stores the path with @DATA@ in place of the data folder; replacing it gives
        // the real file to send and copy.
        string seb = sp.GetHeaderOrValue("seb").Replace("@DATA@", Application.persistentDataPath);
        sp.addHeaderEntry("Shared", "1");
        sp.writeToFile(dir + "upload.seq");
        BelladexServerCommunication.BelladexServerResponse response = new BelladexServerCommunication.BelladexServerResponse();
        yield return StartCoroutine(BelladexServerCommunication.Instance.UploadTrack((string)LoadSceneHelper.Instance.GetData("Remote_UID", "0"), dir + "upload.seq", seb, response));
        File.Delete(dir + "upload.seq");
        ui.downloadingPopUp.SetActive(false);
        if (response.error)
        {
            ui.showErrorPopUp("12.1");
            yield break;
        }
        string id = response.text.Trim();
        sp.addHeaderEntry("seb", "@DATA@/" + id + ".seb");
        sp.writeToFile(dir + id + ".seq");
        File.Copy(seb, dir + id + ".seb", true);
        File.Delete(seb);
        File.Delete(dir + pt.getSEQFile());
        pt.setSEQFile(id + ".seq");
        pt.nowInDataBase();
    }
}
