/*
 * Tilts the main camera around a temporary pivot while the D key is held and springs it back on
 * release. Update starts DrileCam on key down and DrileBackCam on key up. Both coroutines share
 * the _iDrile flag and the saved parent, position and rotation, so the return runs only after a
 * tilt has started and puts the camera back where it was.
 */
using UnityEngine;
using System.Collections;

public class DrileCamera : MonoBehaviour 
{
    public Camera cam;
    public Vector3 centre;
    public float drileSize = 0.3f;
    [SerializeField]
    private float _drileAngle;
    [SerializeField]
    private GameObject _goCentre;
    [SerializeField]
    private bool _iDrile;
    [SerializeField]
    private Transform _camParent;
    [SerializeField]
    private Vector3 _camPos;
    [SerializeField]
    private Quaternion _camRot;

    void Start()
    {
        cam = Camera.main;
        // A point one far-clip distance along world z from the camera's starting position.
        centre = cam.transform.position + new Vector3(0f, 0f, cam.farClipPlane);
        _iDrile = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            StartCoroutine(DrileCam());
        }

        if (Input.GetKeyUp(KeyCode.D))
        {
            StartCoroutine(DrileBackCam());
        }
    }
    
    private IEnumerator DrileCam()
    {
        if (!_iDrile)
        {
            _iDrile = true;
            _camParent = cam.transform.parent;
            _camPos = cam.transform.position;
            _camRot = cam.transform.rotation;
            _goCentre = new GameObject("DrileCameraCentre");
            _goCentre.transform.position = cam.transform.position + centre;
            _goCentre.transform.position = Sprt.ReplaceZ(cam.transform.position, centre);
            // A random roll between 0 and 10 degrees, applied before the pitch of drileSize.
            _drileAngle = Random.value * 10f;
            cam.transform.parent = _goCentre.transform;
            iTween.RotateTo(_goCentre, iTween.Hash("islocal", true, "z", _drileAngle, "easetype", iTween.EaseType.linear, "time", 0.1f));
            yield return new WaitForSeconds(0.1f);
            iTween.RotateTo(_goCentre, iTween.Hash("islocal", true, "x", drileSize, "easetype", iTween.EaseType.linear, "time", 0.1f));
        }
    }
    
    private IEnumerator DrileBackCam()
    {
        if (_iDrile)
        {
            iTween.RotateTo(_goCentre, iTween.Hash("islocal", true, "x", 0, "easetype", iTween.EaseType.easeOutElastic, "time", 1f));
            yield return new WaitForSeconds(1f);
            iTween.RotateTo(_goCentre, iTween.Hash("islocal", true, "z", 0, "easetype", iTween.EaseType.linear, "time", 0.1f));
            yield return new WaitForSeconds(0.1f);
            // The camera is unparented before the pivot is destroyed, because destroying a parent
            // also destroys its children, the camera included.
            cam.transform.parent = _camParent;
            cam.transform.position = _camPos;
            cam.transform.rotation = _camRot;
            yield return null;
            Destroy(_goCentre);
            _iDrile = false;
        }
    }
}
