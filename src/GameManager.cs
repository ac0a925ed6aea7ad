/*
 * Runs a level from scene preparation to its result through static state that other scripts read
 * and change. PlayLevel or PlayEndlessLevel builds the PlayData and loads the level scene.
 * PrepareScene, PrepareLevel, LevelIntro and RunLevel are public coroutine steps that need that
 * PlayData to exist. CustomUpdate moves NPCs and projectiles and picks up collectables each frame.
 * RunLevel starts spawning and the per-second score. Normal levels end in victory once every enemy
 * counts as killed; endless levels build a new spawn list and repeat. GameOver sets the finished
 * state once, and the loops that check the state stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour {

    //Data
    public static PlayData playData;

    //AnimationReferences
    public static Animator playerBaseGate;
    /// <summary>
    /// PrepareBackground fills both gate animators from background children named exactly "Gate"
    /// and "Gate_effect". Reset sets them to null, and they stay null if no such child exists;
    /// LevelIntro checks for that.
    /// </summary>
    public static Animator playerBaseGateEffect;
    public static BoxCollider2D towerBlocker;

    //Current Game State
    public static GameManager instance { get; private set; }
    /// <summary>
    /// Reset sets this to start, RunLevel to running and GameOver to finished. The spawning,
    /// scoring and completion loops stop once it leaves running or reaches finished.
    /// </summary>
    public static GameStates gameState { get; private set; }
    /// <summary>
    /// While true, the fight counts as still going on. FightCheckRoutine sets it false after more
    /// than 60 ticks without a FightCheckReset, and LevelCompleteCheck then treats the level as
    /// complete.
    /// </summary>
    static bool fightGoingOn { get; set; }
    /// <summary>
    /// Counts one-second ticks of FightCheckRoutine since the last reset.
    /// </summary>
    static int fightGoingOnTimer { get; set; }

    //Object List and Tables
    //Key = transform of Game Object, Value = Script of Game Object
    public static Dictionary<Transform, Npc> npcTable { get; private set; }
    public static Dictionary<Transform, Skill> skillTable { get; private set; }
    public static Dictionary<Transform, Collectable> collectableTable { get; private set; }
    public static Dictionary<Transform, DamageEffect> damageEffectTable { get; private set; }
    public static Dictionary<Transform, AfflictionEffect> afflictionEffectTable { get; private set; }
    public static Dictionary<Transform, Projectile> projectileTable { get; private set; }

    //Lists of active Game Objects
    public static List<Npc> npcActive { get; private set; }
    /// <summary>
    /// Entries in these active lists may be null. The per-frame loops skip null entries instead of
    /// removing them.
    /// </summary>
    public static List<Projectile> projectileActive { get; private set; }
    public static List<Collectable> collectableActive { get; private set; }

    //Buffs
    public static List<BoostTypes> boostActive { get; private set; }








    //Play Level
    public static void PlayLevel(int level){
        // In debug mode a level number with no spawn data is still loaded. PrepareScene then sends
        // the player back to the map menu if the spawn list is empty.
        if(GameData.levelSpawn.ContainsKey(level) || Settings.debug){
            playData = new PlayData(level);
            Helper.Log("Play Normal Level: " + level);
            Loader.LoadScene(GameScenes.level);
        }
        else{
            Helper.LogWarning("Missing spawnData for lv:" + level);
        }
    }

    //Play Endless Level
    public static void PlayEndlessLevel(MapTypes type){
        // Uses the same debug bypass as PlayLevel, keyed by map type instead of level number.
        if(GameData.endlessLevelSpawn.ContainsKey(type) || Settings.debug){
            playData = new PlayData(type);
            Helper.Log("Play Endless Level: " + type);
            Loader.LoadScene(GameScenes.level);
        }
        else{
            Helper.LogWarning("Missing Endless spawnData for type:" + type);
        }
    }

    //Enemy has been killed
    public static void KilledEnemy(){ 
        // Kills reported before any level was chosen are ignored.
        if (playData != null){
            playData.KilledEnemy();
            // Endless levels show the score. Normal levels show the enemies left, e.g. 20 enemies
            // with 5 killed shows 15.
            if (playData.levelType == LevelTypes.endless) {
                UI.EndlessTimer.UpdateScore(playData.endlessScore);
            } else {
                UI.ProgressTimer.UpdateProgress(playData.enemiesAmount - playData.enemiesKilled);
            }
                
        }
    }






    void Awake(){
        // Reset runs before the instance check, so even a duplicate that is about to be destroyed
        // clears all static tables and state. A freshly loaded scene therefore starts with empty
        // tables.
        Reset();

        //Make instance
        if(instance == null){
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else{
            // Coroutines run on the surviving instance, so stopping them ends the spawning,
            // scoring and check loops left over from the previous scene.
            instance.StopAllCoroutines();
            Destroy(gameObject);
        }
    }

    //Reset everything
    void Reset(){
        // New collections replace the old ones rather than clearing them, so any code still
        // holding an old list keeps its old contents.
        gameState = GameStates.start;
        fightGoingOn = false;
        fightGoingOnTimer = 0;
        npcTable = new Dictionary<Transform, Npc>();
        skillTable = new Dictionary<Transform, Skill>();
        collectableTable = new Dictionary<Transform, Collectable>();
        damageEffectTable = new Dictionary<Transform, DamageEffect>();
        afflictionEffectTable = new Dictionary<Transform, AfflictionEffect>();
        projectileTable = new Dictionary<Transform, Projectile>();
        npcActive = new List<Npc>();
        projectileActive = new List<Projectile>();
        collectableActive = new List<Collectable>();
        boostActive = new List<BoostTypes>();

        playerBaseGate = null;
        playerBaseGateEffect = null;
        towerBlocker = null;
    }


    //Prepare Scene

    public IEnumerator PrepareScene() {
        //If no Play Data return to menu
        if (playData == null || GameManager.playData.spawnList == null || GameManager.playData.spawnList.Count < 1){
            // Reached when no level was chosen or its spawn list is empty. Only the level scene is
            // redirected to the map menu; in any other scene this just logs and stops.
            Helper.LogWarning("No Play Data");
             
            if(Loader.gameScene == GameScenes.level){
                Loader.LoadScene(GameScenes.mapMenu);
            }
            yield break;
        }

        // Starts the fight window fresh: fightGoingOn is true and the timer is zero.
        FightCheckReset();

        //Reset objectPool
        ObjectPool.ResetPool();

        //Backround
        yield return StartCoroutine(PrepareBackground(playData.level, playData.mapType));

        //PreparePool
        yield return StartCoroutine(ObjectPool.instance.PrepareEnemies(playData));
        // Each step is awaited in turn: the pool reset, then the background, then the enemy pool,
        // then the basic pool.
        yield return StartCoroutine(ObjectPool.instance.PrepareBasic());
    }

    //Prepare Background
    IEnumerator PrepareBackground(int lv, MapTypes mapType) {
        if (Settings.isEditor) {
            Helper.Log("Prepare Level: " + lv + " with Map: " + mapType);
        }
        //Instantiate Scene
        GameObject scene = new GameObject("Scene");
        //Instantiate Background
        GameObject background = (GameObject)Helper.InstantiateFromResource(new Vector3(0, 0, 0), ObjectKinds.background, (int) mapType + 1);

        //Wait for awake and start to be called
        yield return new WaitForSeconds(0.01f);

        // The background resource index is the map type's enum value plus one, e.g. value 2 loads
        // background 3. If that load fails, an empty "Scene" object remains and the gate animators
        // stay null.
        if (background != null){
            //Set Scene as Parent
            background.transform.SetParent(scene.transform);

            //Second Special Mine Level Effect
            GameObject mineEffect = (GameObject)Resources.Load("Background/Universal/MineEffect");
            // The mine effect is loaded for every map type, not only mine maps. If the resource is
            // missing, it is skipped.
            if(mineEffect != null){
                GameObject mineEffectInstance = Instantiate(mineEffect, new Vector3(3.276f, 0.342f, 0), Quaternion.identity);
                if(mineEffectInstance != null){
                    // SetParent keeps the world position by default, so the effect stays at its
                    // fixed coordinates and then moves with the scene when the scene is
                    // positioned.
                    mineEffectInstance.transform.SetParent(background.transform);
                }
            }
            
            //PlayerBase Gate
            Animator[] animators = background.GetComponentsInChildren<Animator>();
            // If several children share a name, the last match wins.
            foreach (Animator anim in animators){
                if (anim.transform.name == "Gate"){
                    playerBaseGate = anim;
                }
                else if(anim.transform.name == "Gate_effect"){
                    playerBaseGateEffect = anim;
                }
            }
        }

        //Wait for awake and start to be called
        yield return new WaitForSeconds(0.01f);

        //Set Scene Position
        scene.transform.position = Settings.scenePosition;
    }

    //Instantiate player base
    void PreparePlayerBase(){
        // Without a level prefab set or its player base, no base is created and the level still
        // continues.
        if(PrefabManager.level == null || PrefabManager.level.playerBase == null){
            return;
        }

        // The base is placed 5.2 units left of and 1.8 units above Settings.playerBasePos.
        Instantiate(PrefabManager.level.playerBase, new Vector2(Settings.playerBasePos.x - 5.2f,Settings.playerBasePos.y + 1.8f), Quaternion.identity);
    }

    //Prepare Level
    public IEnumerator PrepareLevel(){
        // The pools are filled before the player is created. The camera only follows the player
        // after Player.Create has finished initializing.
        PreparePlayerBase();

        //Prepare Pools
        yield return StartCoroutine(ObjectPool.instance.PrepareSelectedObjects());
        yield return StartCoroutine(ObjectPool.instance.PrepareProjectiles());
        yield return StartCoroutine(ObjectPool.instance.PrepareDamageEffects());
        yield return StartCoroutine(ObjectPool.instance.PrepareAfflictionEffects());

        //Player
        yield return StartCoroutine(ObjectPool.instance.WaitForObjectInit(Player.Create()));
        //Camera
        MainCamera.MoveToStartPos();
        MainCamera.FollowTarget(Player.GetTrans());
    }



    //Buff Handling
    //Set Boosts
    public static void SetBoosts(List<int> selectedBoosts){
        // A null list leaves the previous boosts active. Otherwise the list is rebuilt from the
        // given ints with duplicates dropped, e.g. [2, 2, 5] gives two boosts.
        if(selectedBoosts != null){
            boostActive = new List<BoostTypes>();
            foreach (int boost in selectedBoosts){
                if (!boostActive.Contains((BoostTypes) boost)){
                    boostActive.Add((BoostTypes) boost);
                    if (Settings.isEditor && Settings.debug) {
                        Helper.Log("Activated Boost: " + (BoostTypes)boost);
                    }
                }
            }
        } 
    }

    //Returns true if Buff is selected
    public static bool BoostActive(BoostTypes boost){
        // Returns false while no boost list exists.
        if (boostActive != null && boostActive.Contains(boost)){
            return true;
        }
        else{
            return false;
        }
    }






    //Change state of all  active enemies
    public void ChangeAllNpcActionState(ObjectKinds kind, ActionStates state){

        // The pool table maps an object kind to lists of transforms grouped by an int key. Every
        // pooled transform of that kind is visited, active or not.
        Dictionary<int, List<Transform>> npcKinds;
        if (ObjectPool.objectListTable.TryGet(kind, out npcKinds)){
            
            foreach(var objectList in npcKinds){
                for (int i = 0; i < objectList.Value.Count; i++){
                    Npc npc;
                    // Only transforms registered in npcTable change state, and dead NPCs keep
                    // their dead state.
                    if (npcTable.TryGet(objectList.Value[i], out npc)){
                        if(npc.actionState != ActionStates.dead){
                            npc.NewActionState(state);
                        }
                    }
                }
            }
        }
    }


    //CustomUpdate
    public IEnumerator CustomUpdate() {

        // Created once and cleared at the start of each frame's pass.
        List<Collectable> collectableToCollect = new List<Collectable>();

        // Loops once per frame and ends when the scene is no longer the level scene.
        while (Loader.gameScene == GameScenes.level) {

            //If NPC is moveable let him walk
            for (int i = 0; i < npcActive.Count; i++) {
                if (npcActive[i] == null) {
                    continue;
                }
                else{
                    npcActive[i].Walk();
                }
            }

            //Projectiles
            for (int i = 0; i < projectileActive.Count; i++) {
                if (projectileActive[i] == null || !projectileActive[i].movable) {
                    continue;
                } else {
                    projectileActive[i].Move();
                }
            }

            //Collectables
            //Clear 
            collectableToCollect.Clear();
            
            // The player's x position is read once per frame and compared against every
            // collectable.
            float playerPosX = Player.GetPos().x;

            for (int i = 0; i < collectableActive.Count; i++) {
                if (collectableActive[i] == null || !collectableActive[i].canCollect || collectableActive[i].thisTransform == null) {
                    continue;
                }

                //Dont trigger collectable if ready marker is full
                if (collectableActive[i].objectType == CollectableTypes.gold && UI.EnergyButton.IsFull()){
                    continue;
                }
                //Collect if x pos is in range
                float collectablePosX = collectableActive[i].thisTransform.position.x;
                // Only the x distance counts, with strict bounds. With the player at 10 and a
                // range of 1.5, collectables strictly between 8.5 and 11.5 are collected.
                if (collectablePosX > playerPosX - Settings.playerCollectRange && collectablePosX < playerPosX + Settings.playerCollectRange){
                    collectableToCollect.TryAdd(collectableActive[i]);
                }
            }

            //Collect add once
            for (int i = 0; i < collectableToCollect.Count; i++) {
                // Collection happens in this separate pass, so the scan above is not affected if
                // Collect changes collectableActive.
                collectableToCollect[i].Collect();
            }


            yield return null;
        }
    }

    //Late Update to remove shaky animations from animation events
    void LateUpdate(){
        // Runs after Update and the animation step, so each HP bar is corrected after animation
        // events have moved it.
        if(npcActive == null){
            return;
        }
        for (int i = 0; i < npcActive.Count; i++) {
            if (npcActive[i] != null && npcActive[i].hpBar != null){
                npcActive[i].hpBar.LockRotationAndScale();
            }
        }
    }

    //Level Intro
    public IEnumerator LevelIntro() {
        Helper.Log("Level intro start!");
        // The gate animation and sound play only if the background had a "Gate" animator.
        if (playerBaseGate != null) {
            playerBaseGate.Play("Start");
            if(playerBaseGateEffect != null) {
                playerBaseGateEffect.Play("Start");
            }
            AudioManager.PlayCollection((int)AudioTypes.castleGate, playerBaseGate.transform.position);
        }

        yield return new WaitForSeconds(0.3f); 

        //Walk to player base
        while (Player.GetPos().x < Settings.playerStartPos.x + 3) {
            // The player is nudged right every half second until its x reaches three units past
            // playerStartPos.x.
            Player.MoveRight();
            yield return new WaitForSeconds(0.5f);
        }
    }

    //Run Level
    public void RunLevel() {
        // The start time recorded here speeds up endless spawn timing as the run goes on.
        fightGoingOn = true;
        gameState = GameStates.running;
        GameManager.playData.startTime = Time.time;
        StartCoroutine(SpawnEnemies());
        StartCoroutine(EndlessTimeScore());
    }

    //Spawn Enemies
    IEnumerator SpawnEnemies() {

        // Running total of the wait times so far, used to decide which entries are prespawned.
        float spawnTimePassed = 0;
        //Wait till spawn Time
        for (int i = 0; i < GameManager.playData.spawnList.Count; i++) {

            //Wait till enemy spawn time
            float secondsToWait = 0;
            if (playData.levelType == LevelTypes.endless) {
                // The wait is the entry's time, minus 0.007 s for each second since the start,
                // plus a random 0 to 2 s, with a floor of 0.01 s. Example: time 5 after 100 s
                // gives 4.3 plus random, so between 4.3 and 6.3 s.
                secondsToWait = Mathf.Max(playData.spawnList[i].time - (Time.time - GameManager.playData.startTime) * 0.007f + UnityEngine.Random.Range(0f, 2f), 0.01f);
                Helper.Log("Waiting " + secondsToWait + " seconds till next spawn");
            } else {
                // Normal entries hold the gap since the previous spawn, which is why the gaps are
                // summed into spawnTimePassed.
                secondsToWait = playData.spawnList[i].time;
            }
            spawnTimePassed += secondsToWait;
            // Outside tutorials, entries whose running total is within prespawntime spawn at once.
            // Example: prespawntime 10 and gaps 3, 4, 5 give totals 3, 7 and 12, so the first two
            // spawn immediately and the third waits 5 s.
            if (GameManager.playData.tutorial || spawnTimePassed > Settings.prespawntime) {
                yield return new WaitForSeconds(secondsToWait);
            }

            // Stops spawning if the game ended or left the running state during the wait.
            if (gameState != GameStates.running) {
                yield break;
            }

            //Wait till not paused
            while (GameManager.playData.pauseSpawn) {
                // Spawning waits here, checking every 0.1 s, until pauseSpawn is false.
                yield return new WaitForSeconds(0.1f);
            }

            //Spawn Enemy

            //Prespawn 
            //Get Enemy
            Enemy enemy = ObjectPool.SpawnEnemy(playData.spawnList[i].enemyType, playData.spawnList[i].dropAmount, playData.spawnList[i].protectionTime);
            //PreSpawn if settings say so
            if (!playData.tutorial && enemy != null && spawnTimePassed <= Settings.prespawntime ) {
                // A prespawned enemy is moved left by its speed times the prespawn time left, but
                // never closer than 15 units right of the player. Example: x 20, speed 2,
                // prespawntime 10 and 3 s passed gives 20 - 14 = 6; with the player at 0 it is
                // placed at 15.
                enemy.thisTransform.position = new Vector3(Mathf.Max(enemy.thisTransform.position.x - enemy.stats.speed * ( Settings.prespawntime - (spawnTimePassed) ),  Player.GetPos().x + 15), enemy.thisTransform.position.y, enemy.thisTransform.position.z);
                // The protection time stamp moves back by the same remaining prespawn time, 7 s in
                // the example above.
                enemy.enemyController.protectionTimeStamp -= Settings.prespawntime - spawnTimePassed;
            }
            playData.spawnCount++;
        }

        // A tutorial ends after its list, with no victory or completion checks started here.
        if (playData.tutorial) {
            yield break;
        }

        if (playData.levelType == LevelTypes.endless) {
            //First Time over? new values and repeat the loop
            playData.RandomEndlessSpawn();
            // The new round starts its running total from zero again, so its early entries are
            // also prespawned. This coroutine then ends.
            StartCoroutine(SpawnEnemies());
        } else {
            //Complete Enemies / Do Fight go on checks
            StartCoroutine(LevelCompleteCheck());

            //Wait till all enemies are killed
            while (playData.enemiesKilled < playData.enemiesAmount) {
                // Victory waits, checking once per second, until enemiesKilled reaches
                // enemiesAmount. It is set either by real kills or by LevelCompleteCheck.
                yield return new WaitForSeconds(1);
            }

            //Wait 1 second for falling items gets collected
            yield return new WaitForSeconds(1);

            //Victory
            GameOver(LevelResults.victory);
        }
    }

    //Endless Time Score
    IEnumerator EndlessTimeScore() {

        // Runs for every level type while the game is running, adding endlessPerSecScore once per
        // second.
        while (gameState == GameStates.running) {
            if (GameManager.playData != null) {
                GameManager.playData.endlessScore += Settings.endlessPerSecScore;
                UI.EndlessTimer.UpdateScore(GameManager.playData.endlessScore);
            }

            yield return new WaitForSeconds(1);
        }
    }


    //Game Over
    public static void GameOver(LevelResults result) {

        //Return if gameState is already end
        if (GameManager.gameState == GameStates.finished) {
            // Makes GameOver take effect only once, so a later victory or defeat is ignored.
            return;
        }

        // playData and Player.instance are used here without null checks.
        GameManager.playData.levelResult = result;
        GameManager.gameState = GameStates.finished;
        Player.SetMovable(false);

        switch (result) {
            case LevelResults.victory:
                Player.instance.NewActionState(ActionStates.cheer);
                UI.Level.Victory();
            break;
            case LevelResults.defeat:
                // A player who is still alive at defeat is reset to idle and its coroutines and
                // invokes are stopped. A dead player keeps its death animation.
                if(Player.instance.actionState != ActionStates.dead){
                    Player.instance.character.ResetTriggers();
                    Player.instance.StopAllCoroutines();
                    Player.instance.CancelInvoke();
                    Player.instance.character.animator.Play("idle");
                }
                UI.Level.Defeat();
            break;
        }
    }

    //If level is completed after all enemies are killed
    //Destroy all enemies that are still alove to count as complete
    IEnumerator LevelCompleteCheck(){
        //Only for level
        if(playData.level <= 0){
            // Levels numbered 0 or below get no completion watchdog.
            yield break;
        }
        //Wait 10 Seconds
        yield return new WaitForSeconds(10);
        int levelCompleteTimer = 0;

        //Fight going on check
        StartCoroutine(FightCheckRoutine());

        List<Npc> enemyNpcRemove = new List<Npc>();

        while (gameState != GameStates.finished) {

            //Fight is over or never even started, let all enemies die and complete level
            if (!fightGoingOn) {
                // Once the fight window has run out, all enemies count as killed, which lets
                // SpawnEnemies finish with victory.
                GameManager.playData.enemiesKilled = playData.enemiesAmount;
            }
            else{
                bool complete = true;
                int enemyCount = 0;

                foreach (Npc npc in npcActive) {
                    if (npc != null && npc.objectKind == ObjectKinds.enemy) {
                        // An enemy collider counts as out of play when it is right of
                        // enemyStartPos.x - 1, left of unitStartPos.x, above y 10 or below y -2.
                        if(npc.character.thisCollider.bounds.min.x > Settings.enemyStartPos.x - 1 || npc.character.thisCollider.bounds.max.x < Settings.unitStartPos.x 
                          || npc.character.thisCollider.bounds.min.y > 10 || npc.character.thisCollider.bounds.max.y < -2
                        ){
                            // Out-of-play enemies are removed from npcActive after the scan, but
                            // they still count toward enemyCount in this pass.
                            enemyNpcRemove.TryAdd(npc);
                        }
                        enemyCount++;
                    }
                }
                // The level counts as complete only on a pass that finds no enemy NPC left in
                // npcActive.
                if (enemyCount > 0) {
                    complete = false;
                }
                if (enemyNpcRemove.Count > 0) {
                    foreach (var removeNpc in enemyNpcRemove) {
                        if (removeNpc != null) {
                            npcActive.TryRemove(removeNpc);
                        }
                    }
                    enemyNpcRemove.Clear();
                }

                // Completion forces the kill count to the total and also ends the fight window.
                if (complete && gameState != GameStates.finished) {
                    GameManager.playData.enemiesKilled = GameManager.playData.enemiesAmount;
                    fightGoingOn = false;
                }
            }
            yield return new WaitForSeconds(1);
            levelCompleteTimer++;   
        }
    }

    /// <summary>
    /// Restarts the 60-tick window and marks the fight as going on again.
    /// </summary>
    public static void FightCheckReset(){
        fightGoingOnTimer = 0;
        fightGoingOn = true;
    }

    IEnumerator FightCheckRoutine() {
        while (gameState != GameStates.finished) {
            // The window ends after 61 one-second ticks without a reset. Then the counter starts
            // again from zero, and it keeps counting while the fight is off.
            if (fightGoingOn && fightGoingOnTimer > 60) {
                fightGoingOn = false;
                fightGoingOnTimer = 0;
            }
            else {
                fightGoingOnTimer++;
            }
            yield return new WaitForSeconds(1);
        }
    }

}
