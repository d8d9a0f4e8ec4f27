/*
 * Declares inspector references and state for a networked character, covering movement and
 * rotation speeds, cameras, UI and item tables, health value and text, nickname objects, energy
 * bar, flag state, score and time. The class contains fields only and runs no logic itself.
 */
using ExitGames.Client.Photon; 
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;


public class mainCharacterCtrlMulti : Photon.PunBehaviour {

    private CharacterController _rBody;
    public float _speedMovement;
    private GameObject mainCamera;
    public float rotateSpeed;
    RaycastHit hit;
    public GameObject skok;
    bool jetpackBool;
    public GameObject cameraDie;
    public GameObject UIGry;
    float yPos;
    float wartoscPodskoku;
    bool koniecSkoku;
    public Transform canvas;
    public GameObject cam;
    public Animator mojAnimator;
    public Transform tabelaItemow2;
    public Transform tabelaItemow;
    public Transform tabelaItemowDolna;
    int mojaTex;
    public Renderer ren;
    PhotonView pv;
    public Object pc;
    int nazwaAnim;
    public Transform wszystkieBronie;
    ParticleSystem ps;
    public int hpWartosc;
    public Text hp;
    BoxCollider bc;
    public GameObject nickname;
    public TextMesh nicknameTxt;
    public string nicknameStr;
    public GameObject pasekEnergii;
    public GameObject pasekEnergiiParent;
    public Transform prawaReka;
    int rodzajFlagi;
    public int flagaAktywna;
    public GameObject plusOne;
    /// <summary>
    /// Hashtable here is the Photon type through the alias above, not System.Collections.Hashtable.
    /// </summary>
    public Hashtable wynik;
    bool wylacz;
    public Transform timeout;
    public int SCORE;
    public float TIME;

    /// <summary>
    /// Both lists start empty, so any read before something is added sees a count of 0.
    /// </summary>
    public List<string> wyniki = new List<string>();
    public List<int> wynikiInt = new List<int>();
}
