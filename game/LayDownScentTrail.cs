/*
 * Leaves a trail of trigger capsules on the scent layer behind a moving object and registers each
 * with the shared ScentController. Start begins calling LayScent at a fixed interval, which
 * bridges the last laid point and the current point with a capsule carrying a ScentInfo. LaySpokes
 * stores its arguments in fields and starts LaySpokesCo, which walks inward along numSpokes radial
 * lines toward a center, one spoke per frame, dropping stamps and placing particles it emitted
 * beforehand. Awake must resolve the static controller before any stamp is laid, and Start looks
 * for a Physiology above this object to build the descriptor, disabling itself if none is found.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LayDownScentTrail : MonoBehaviour {

  public float scentColliderInterval = 3.0f;
  Vector3 lastPositionLaid;
  /// <summary>
  /// Static, so it is shared by every instance, and each instance's Awake assigns it again.
  /// </summary>
  public static ScentController scentController;
  string animalDescriptor = "Elk";
  Physiology phys;

  public float colliderRadius = 0.5f;
  
  public bool autoStart = true;
  public bool centerOnParticle = false;
  public float spokeDropSpacing = 0.5f;
  TerrainData terrainData;
  float currHeight = 0;
  
  // Locals
  Vector3 triggerCenter;
  float triggerRadius;
  int numSpokes;
  
  public void Awake () {
    // The controller is looked up by this exact name, including its leading space.
    scentController = (ScentController)GameObject.Find(" Scent Controller").GetComponent(typeof(ScentController));
  }

  public void Start () {
    lastPositionLaid = transform.position;
    if (autoStart) {
      // LayScent runs at once and then every scentColliderInterval seconds; the interval is read
      // only here, so later changes to it have no effect.
      InvokeRepeating("LayScent", 0.0f, scentColliderInterval);

      Transform myParent = transform.parent;
      // The search starts at the parent, so a Physiology on this object itself is never used.
      while (myParent && !myParent.GetComponent(typeof(Physiology))) {
        myParent = myParent.parent;
      }
      if (myParent) {
        phys = (Physiology)myParent.GetComponent(typeof(Physiology));
        // For example, a male wolf gives "Male Wolf" and a bear gives "... Grizzly"; a type not
        // listed keeps only the sex word and its trailing space.
        animalDescriptor = phys.sex == Sex.Male ? "Male " : "Female ";
        CreatureType type = phys.creatureType;
        if (type == CreatureType.Elk) animalDescriptor += "Elk";
        else if (type == CreatureType.Hare) animalDescriptor += "Hare";
        else if (type == CreatureType.Coyote) animalDescriptor += "Coyote";
        else if (type == CreatureType.Wolf) animalDescriptor += "Wolf";
        else if (type == CreatureType.Bear) animalDescriptor += "Grizzly";
      }
      else {
        print ("couldn't find a Physiology script!");
        // The repeating call was already scheduled above, so it has to be cancelled here.
        CancelInvoke("LayScent");
        this.enabled = false; // disable myself
      }
    }

    // This runs whether or not autoStart is set.
    gameObject.layer = Layers.scent;

    // Used for LaySpokesCo
    terrainData = Terrain.activeTerrain.terrainData;
  }
  
  public void LayScent () {
    // Skips when the object has moved less than about 0.316 units (the square root of 0.1);
    // lastPositionLaid is left as it is, so the next call measures from the same point.
    if ((transform.position - lastPositionLaid).sqrMagnitude < 0.1f)
      return;
  
    // Half the collider is between the position we just left and the position we're at right now
    Vector3 colliderCenter  = (lastPositionLaid + transform.position) * 0.5f;
    
    // Create a trail component. Center it on the last and current position, and make it long enough
    // to fit from here to there
    GameObject scent = new GameObject (animalDescriptor + " (Scent: " + Time.time + ")");
    scent.transform.position = colliderCenter;

    // The capsule sits at the midpoint and LookAt turns its Z axis toward the current position, so
    // the Z-aligned capsule lies along the segment.
    scent.transform.LookAt (transform.position);
    
    scent.transform.parent = scentController.transform;
    
    // Put this new trail expliclty on the Scent Layer
    scent.layer = Layers.scent;
    
    // Add the collider
    CapsuleCollider stamp = (CapsuleCollider)scent.AddComponent (typeof(CapsuleCollider));
    stamp.direction = 2; // always a Z-axis aligned capsule
    // Segment length plus one radius at each end, so the caps cover both points; moving 3 units
    // with radius 0.5 gives a height of 4.
    stamp.height = Vector3.Distance (lastPositionLaid, transform.position) + colliderRadius * 2;
    stamp.radius = colliderRadius;
    stamp.isTrigger = true;
    
    // Add the ScentInfo script
    ScentInfo scentInfo = (ScentInfo)scent.AddComponent (typeof(ScentInfo));
    scentInfo.descriptor = animalDescriptor;
    
    // Depends on phys having been set in Start, which happens only on the autoStart path that also
    // schedules this method.
    if (phys.isVeryLowHealth())
      scentInfo.descriptor += "\nVery Low Health!";
    else if (phys.isLowHealth())
      scentInfo.descriptor += "\nLow Health!";
    
    scentInfo.timeLaid = Time.time;
    // ScentInfo takes its lifetime from this renderer's particle emitter maxEnergy.
    scentInfo.scentGFX = (ParticleRenderer)this.renderer;
    
    // Add to the scent controller
    scentController.AddScent (scentInfo);
    // Updated only after a stamp is actually laid.
    lastPositionLaid = transform.position;
  }
  
  /// <summary>
  /// The arguments are kept in fields for LaySpokesCo to read, so a second call while a walk is
  /// still running overwrites them.
  /// </summary>
  [RPC]
  public void LaySpokes (Vector3 trigCenter, float trigRadius, int nSpokes, string animal) {

    animalDescriptor = animal;
    triggerCenter = trigCenter;
    triggerRadius = trigRadius;
    numSpokes = nSpokes;
    StartCoroutine ("LaySpokesCo");
  }
  
  public IEnumerator LaySpokesCo () {
    // laydown spoke stamps one at a time in a circle of radius 'triggerRadius' around the
    // triggerCenter point until all spokes are done
    
    int stepsPerSpoke = (int)(triggerRadius / spokeDropSpacing);
    // With triggerRadius 10 and spacing 0.5 there are 20 steps per spoke, and 8 spokes give 160
    // particles; the division truncates, so radius 1.2 gives 2 steps.
    int stepsTotal = stepsPerSpoke * numSpokes;
    
    // With zero spokes the loop below never runs and no particles are emitted.
    float spokeAngle = 360.0f / numSpokes;
    
    // Preconfigure the emitter
    ParticleEmitter emitter = (ParticleEmitter)GetComponent (typeof(ParticleEmitter));
    
    // get terrain data
    if (!terrainData) {
      terrainData = Terrain.activeTerrain.terrainData;
    }

    // Move the emitter to the first spoke start position facing the center
    transform.LookAt (triggerCenter);
    // Places the object triggerRadius from the center, along the direction it was facing after
    // LookAt, which is the side opposite its starting point.
    transform.position = triggerCenter + transform.TransformDirection (Vector3.forward) * triggerRadius;
    
    // generate all particles we need, save them for later to assign min/max energies
    emitter.ClearParticles();
    // Exactly one particle is emitted per step up front, and further emission is stopped. The
    // edited particle array only takes effect once it is assigned back at the end.
    emitter.Emit(stepsTotal);
    emitter.emit = false;
    Particle[] particles = emitter.particles;
    
    // Remember that territory marker spokes are not supposed to fade
    if (animalDescriptor != "Territory Marker") {
      // maxEnergy sets both how long the particles live and how long the stamps last; radius 10
      // gives 30 seconds. Territory markers keep the emitter's existing value.
      emitter.maxEnergy = triggerRadius * 3;
    }
    
    // Index into particles; it reaches stepsTotal when every spoke is done.
    int particleCount = 0;
    
    // go through all spokes
    for (int currentSpoke = 0; currentSpoke < numSpokes; currentSpoke++) {
      
      currHeight = terrainData.GetInterpolatedHeight (transform.position.x / terrainData.size.x, transform.position.z / terrainData.size.z);
      // The starting trail point uses the terrain height, offset along world +Z (not the object's
      // forward) by triggerRadius.
      lastPositionLaid = new Vector3 (transform.position.x, currHeight, transform.position.z) + Vector3.forward * triggerRadius;
      
      // Move in a little closer to make a full spoke
      transform.position += (triggerCenter - transform.position).normalized * spokeDropSpacing;
      
      currHeight = terrainData.GetInterpolatedHeight (transform.position.x / terrainData.size.x, transform.position.z / terrainData.size.z);
      // Dividing by the terrain size turns the position into the normalized coordinates that
      // GetInterpolatedHeight takes.
      transform.position = new Vector3 (transform.position.x, currHeight, transform.position.z);
      
      // draw steps along the current spoke
      for (int i = 0; i < stepsPerSpoke; i++) {
        // Half the collider is between the position we just left and
        // the position we're at right now
        Vector3 colliderCenter = (lastPositionLaid + transform.position) * 0.5f;
        // This distance drives both the stamp's backdated timeLaid and the particle's remaining
        // energy.
        float distFromCenter = (triggerCenter - transform.position).magnitude;
        
        // Create a collider with a trail component. Center it on the last and current
        // position, and make it long enough to fit from here to there
        GameObject scent = new GameObject (animalDescriptor + " (Scent: " + Time.time + ")");
        // With centerOnParticle each stamp is a short capsule at the point itself; otherwise it
        // spans from the previous point to this one.
        if (centerOnParticle) {
          scent.transform.position = transform.position;
        } else {
          scent.transform.position = colliderCenter;
        }      
        scent.transform.LookAt (transform.position);
        scent.transform.parent = scentController.transform;
        
        scent.layer = Layers.scent;
        
        CapsuleCollider stamp = (CapsuleCollider)scent.AddComponent (typeof(CapsuleCollider));
        stamp.direction = 2;
        if (centerOnParticle) {
          stamp.height = colliderRadius * 2;
        } else {
          stamp.height = Vector3.Distance (lastPositionLaid, transform.position) + colliderRadius * 2;
        }
        stamp.radius = colliderRadius;
        stamp.isTrigger = true;
        
        // Add the ScentInfo script & fill it out
        ScentInfo scentInfo = (ScentInfo)scent.AddComponent (typeof(ScentInfo));
        scentInfo.descriptor = animalDescriptor;
        
        // time laid is based on distance from center, 0 at edge of circle
        // and maxEnergy (or triggerRadius) at center
        scentInfo.timeLaid = Time.time - emitter.maxEnergy * (distFromCenter / triggerRadius);
        scentInfo.scentGFX = (ParticleRenderer)this.renderer;		
        
        // Add to scent controller
        scentController.AddScent (scentInfo);
        
        // The first segment does not need to draw
        if ((i == 0) && (!centerOnParticle)) {
          // The first stamp on each spoke is registered and then destroyed; ScentController drops
          // destroyed entries on a later pass.
          Destroy (scent);
        }
        
        // configure a particle
        particles[particleCount].position = transform.position;
        // Mirrors the timeLaid formula, so halfway in a particle gets 15 of 30 seconds and fades
        // out when its stamp expires.
        particles[particleCount].energy = emitter.maxEnergy * (1 - distFromCenter/triggerRadius);
        particleCount++;
        
        lastPositionLaid = transform.position;
        
        // Move in a little closer to make a full spoke
        transform.position += (triggerCenter - transform.position).normalized * spokeDropSpacing;
        // SampleHeight takes a world position, unlike the normalized lookup above.
        transform.position = new Vector3 (transform.position.x, Terrain.activeTerrain.SampleHeight (transform.position), transform.position.z);
      }
      
      // Turns to the next spoke; 8 spokes give 45 degrees per turn.
      transform.rotation = transform.rotation * Quaternion.AngleAxis (spokeAngle, Vector3.up);
      
      // Move back to the center point of the area of effect, but move it
      // rotated to the next angle
      transform.position = transform.position + transform.TransformDirection (Vector3.forward) * triggerRadius;
      
      // One spoke is laid per frame.
      yield return null;
    }
    
    // Writes the edited particles back to the emitter so the positions and energies take effect.
    emitter.particles = particles;
    yield break;
  }
}
