/*
 * Drives the lobby's ride showcase. Start resolves each RideS entry of the ride shop pawn to its
 * prefab and shows the first one. LateUpdate orbits the camera around whichever ride is selected.
 * Next/prev buttons step through the shop list by English full name. Instances are cached in rides
 * and are hidden or reactivated rather than recreated. The remaining buttons forward the selected
 * ride to UiPlayer or trigger the single or multi portals with the user's pawn.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using UnityEngine.Events;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.EventSystems;

public class LobbyManager : MonoBehaviour {
  public UiPlayer uiPlayer;
  public Pawn pawn_thingsShop;
  public Pawn pawn_ridesShop;
  public Ride selectedRide;
  public Portal portal_single;
  public Portal portal_multi;
  /// <summary>
  /// Cache of instantiated rides, so stepping back to a ride reactivates the same object.
  /// </summary>
  List<Ride> rides = new List<Ride>();
  [SerializeField]
  private Transform camTr;
  [SerializeField]
  private float angX;
  [SerializeField]
  private float angY;

  void Start() {
    // Fills each entry's prefab reference from its Resources path; ShowRides and next/prev
    // instantiate from these references.
    pawn_ridesShop.s.rideSs.ForEach(x => x.p = Resources.Load<Ride>(x.path));
    ShowRides(pawn_ridesShop.s.rideSs);
  }

  void LateUpdate() {
    if (selectedRide) {
      if (Input.GetMouseButton(0)) {
        // While dragging, vertical mouse motion tilts and horizontal motion yaws at 300 degrees
        // per axis unit per second. Tilt is kept between 0 and 50 degrees, so the camera never
        // goes below the ride's horizon.
        angX -= Input.GetAxis("Mouse Y") * Time.deltaTime * 300f;
        angY += Input.GetAxis("Mouse X") * Time.deltaTime * 300f;
        angX = Mathf.Clamp(angX, -0f, 50f);
      } else {
        // With no drag, the camera drifts around the ride at 5 degrees per second.
        angY += Time.deltaTime * 5f;
      }
      // The camera sits 18 units back along the ride's local -z, turned first by the ride's
      // rotation and then by the orbit angles. With both angles at 0 it is directly behind the
      // ride at its height.
      camTr.position = selectedRide.tr.position + (selectedRide.tr.rotation * Quaternion.Euler(angX, angY, 0f) * new Vector3(0f, 0f, -18f));
      // The camera aims at a point 1 unit below the ride's pivot rather than the pivot itself.
      camTr.rotation = Quaternion.LookRotation((selectedRide.tr.position + (Vector3.up * -1f)) - camTr.position);
    } else {
      // 보유한 라이드가 없을 때
    }
  }

  void ShowRides(List<RideS> _rideSs) {
    // Always shows the first entry, so the list needs at least one element.
    var currSelectedRideS = _rideSs[0];
    var _ride = rides.Find(x => x.s == _rideSs[0]);
    if(_ride == null) {
      selectedRide = Instantiate(currSelectedRideS.p);
      rides.Add(selectedRide);
      // Points the instance's s.p back to the prefab loaded from its path, since next/prev compare
      // selectedRide.s.p.fullName.en.
      selectedRide.s.p = Resources.Load<Ride>(selectedRide.s.path);
      print("나의 라이드일 경우에 Userㅇ 등록");
      // Only the ride shown by ShowRides is registered on User; stepping with next/prev does not
      // change User.ins.ride.
      User.ins.ride = selectedRide;
    } else {
      _ride.gameObject.SetActive(true);
      selectedRide = _ride;
    }
  }

  public void OnClick_pawnsShop() {
    print("a");
  }

  public void OnClick_rideShop() {
    print("aa");
  }

  public void OnClick_thingsShop() {
    uiPlayer.Init(selectedRide);
  }
  public void OnClick_upgrade() {
    uiPlayer.Init(selectedRide);
  }
  public void OnClick_showRideDetail() {
    uiPlayer.Init(selectedRide);
    uiPlayer.ToggleOn(UiPlayer.Type.Ride, null, null);
  }

  public void OnClick_nextRide() {
    print("next/" + pawn_ridesShop.s.rideSs.Count + "/" + selectedRide.s.p.fullName.en);
    // The position is found by English full name, so the first entry with a matching name wins. A
    // result of -1 passes the bound check and steps to index 0.
    var idx = pawn_ridesShop.s.rideSs.FindIndex(x => x.p.fullName.en == selectedRide.s.p.fullName.en);
    if(idx < pawn_ridesShop.s.rideSs.Count - 1) {
      selectedRide.gameObject.SetActive(false);
      // Cache lookups also match on English full name; a miss instantiates the neighbouring prefab
      // and caches it.
      var ride = rides.Find(x => x.fullName.en == pawn_ridesShop.s.rideSs[idx + 1].p.fullName.en);
      if (ride == null) {
        selectedRide = Instantiate(pawn_ridesShop.s.rideSs[idx + 1].p);
        rides.Add(selectedRide);
        selectedRide.s.p = Resources.Load<Ride>(selectedRide.s.path);
      } else {
        ride.gameObject.SetActive(true);
        selectedRide = ride;
      }
    } else {
      // 끝일 때
      print("max");
    }
  }

  public void OnClick_prevRide() {
    print("prev");
    var idx = pawn_ridesShop.s.rideSs.FindIndex(x => x.p.fullName.en == selectedRide.s.p.fullName.en);
    if (idx > 0) {
      selectedRide.gameObject.SetActive(false);
      var ride = rides.Find(x => x.fullName.en == pawn_ridesShop.s.rideSs[idx - 1].p.fullName.en);
      if (ride == null) {
        selectedRide = Instantiate(pawn_ridesShop.s.rideSs[idx - 1].p);
        rides.Add(selectedRide);
        selectedRide.s.p = Resources.Load<Ride>(selectedRide.s.path);
      } else {
        ride.gameObject.SetActive(true);
        selectedRide = ride;
      }
    } else {
      // 시작일 때
      print("min");
    }
  }

  public void OnClick_single() {
    portal_single.OnInteract(User.ins.pawn);
  }

  public void OnClcik_multi() {
    portal_multi.OnInteract(User.ins.pawn);
  }
}
