// The race's managers, which GameScene.LoadGameManagers downloads by name (PoolManager.Download(name,
// name): "EffectMng/EffectMng", ...) and instantiates:
// - EffectMng: effect pools, one template each (EffectIdx below): a UVAnimator sprite effect with its
//   RenderSortingOrder, an EffectAnimationPlayer over a UVAnimator, a GunieEffect lamp, a
//   ParticleEmission one, and an FSM effect (played by "PLAY_EFFECT").
// - RandomItemMng: the NUM_ITEM items of the random item box (RaceItems.Items), the special items
//   and the spawn pools the items' FSMs fill (RaceItems.SpawnObjects).
// - MinimapMng: its camera, bar ends, needles, one icon sprite per character (named as the source's
//   characterName) and four player slots.
// - SoundMng: the seven sound groups (MultiSoundsComponent over AudioSources, clips named
//   "<group>_<i>"), one clip per index the code plays; the clips themselves load from the bundles
//   "Effect", "Character", ... as blank assets.
using DefineBuddy;
using UnityEngine;

public static class RaceManagers
{
    // Effect indices the maps' obstacles and items use.
    public const int EFFECT_IMPACT = 0;
    public const int EFFECT_WAIT = 1;
    public const int EFFECT_RESPAWN = 2;
    public const int EFFECT_PARTICLE = 3;
    public const int EFFECT_FSM = 4;

    public static void Register()
    {
        EngineHost.RegisterPrefab("EffectMng/" + EffectMng.FILENAME, EffectMngPrefab);
        EngineHost.RegisterPrefab("RandomItemMng/" + RandomItemMng.FILENAME, RandomItemMngPrefab);
        EngineHost.RegisterPrefab("MinimapMng/" + MinimapMng.FILENAME, MinimapMngPrefab);
        EngineHost.RegisterPrefab("SoundMng/" + SoundMng.FILENAME, SoundMngPrefab);
    }

    public static UVAnimator SpriteAnimator(GameObject go, int frames)
    {
        UVAnimator uva = go.AddComponent<UVAnimator>();
        uva.useSprites = true;
        uva.spriteRenderer = go.AddComponent<SpriteRenderer>();
        uva.totalFrame = frames;
        uva.arSprite = new Sprite[frames];
        return uva;
    }

    static GameObject EffectMngPrefab()
    {
        GameObject go = new GameObject(EffectMng.FILENAME);
        EffectMng mng = go.AddComponent<EffectMng>();

        GameObject impact = Make.Child(go, "fx_impact");
        SpriteAnimator(impact, 4);
        impact.AddComponent<RenderSortingOrder>().sortingOrder = 10;

        GameObject wait = Make.Child(go, "fx_item_wait");
        EffectAnimationPlayer player = wait.AddComponent<EffectAnimationPlayer>();
        player.uvs = new UVAnimator[] { SpriteAnimator(Make.Child(wait, "uv"), 4) };

        GameObject respawn = Make.Child(go, "fx_respawn");
        respawn.AddComponent<SpriteRenderer>().sharedMaterial = (Material)Resources.Load("fx_lamp", typeof(Material));
        respawn.AddComponent<GunieEffect>().time = 1f;

        GameObject particle = Make.Child(go, "fx_particle");
        particle.AddComponent<ParticleSystem>();
        particle.AddComponent<ParticleEmission>();

        GameObject fsm = Make.Child(go, "fx_fsm");
        Make.Fsm(fsm, "Effect");

        GameObject[] templates = { impact, wait, respawn, particle, fsm };
        mng.effects = new EffectMng.Effect[templates.Length];
        for (int i = 0; i < templates.Length; i++)
        {
            templates[i].SetActive(false);
            mng.effects[i] = new EffectMng.Effect { obj = templates[i], slotNum = 4, time = 1f };
        }
        return go;
    }

    static GameObject RandomItemMngPrefab()
    {
        GameObject go = new GameObject(RandomItemMng.FILENAME);
        RandomItemMng mng = go.AddComponent<RandomItemMng>();
        mng.items = RaceItems.Items(go);
        mng.specialItems = RaceItems.SpecialItems(go);
        mng.spawnObjects = RaceItems.SpawnObjects(go);
        return go;
    }

    static GameObject MinimapMngPrefab()
    {
        GameObject go = new GameObject(MinimapMng.FILENAME);
        go.AddComponent<Camera>().orthographicSize = 10f;
        MinimapMng mng = go.AddComponent<MinimapMng>();
        mng.bar_LeftEnd = Make.Child(go, "bar_left").transform;
        mng.bar_RightEnd = Make.Child(go, "bar_right").transform;
        mng.bar_bar = Make.Child(go, "bar").transform;
        for (int i = 0; i < mng.niddles.Length; i++)
            mng.niddles[i] = Make.Child(go, "niddle" + i).transform;
        mng.rankDummy = Make.Child(go, "rank").transform;

        DataTableManager tables = DataTableManager.Instance;
        mng.characterSprite = new Sprite[tables.GetCharacterCount()];
        for (int i = 0; i < mng.characterSprite.Length; i++)
            mng.characterSprite[i] = (Sprite)Resources.Load(tables.GetCharacter(i).m_Name_ENG, typeof(Sprite));

        GameObject alert = Make.Child(go, "alert_missile");
        alert.AddComponent<Animation>();
        alert.SetActive(false);
        mng.alertSources = new GameObject[] { alert };

        GameObject group = Make.Child(go, "players");
        mng.playerGroup = group.transform;
        mng.minimapPlayers = new MinimapMng.MinimapPlayer[4];
        for (int i = 0; i < mng.minimapPlayers.Length; i++)
        {
            GameObject slot = Make.Child(group, "player" + i);
            MinimapMng.MinimapPlayer p = new MinimapMng.MinimapPlayer();
            p.rootTrs = slot.transform;
            p.iconRenderer = Make.Child<SpriteRenderer>(slot, "icon");
            p.goAttack = Make.Child(slot, "attack");
            p.goAttack.SetActive(false);
            p.arSpriteRenderer = new SpriteRenderer[] { p.iconRenderer, p.goAttack.AddComponent<SpriteRenderer>() };
            slot.SetActive(false);
            mng.minimapPlayers[i] = p;
        }
        return go;
    }

    static GameObject SoundMngPrefab()
    {
        GameObject go = new GameObject(SoundMng.FILENAME);
        SoundMng mng = go.AddComponent<SoundMng>();
        mng.bgmSound = Sounds(go, SoundMng.BGMNAME, 1);
        mng.bgmSound.m_clip.m_audios[0].clipName = SoundMng.BGMNAME;
        mng.bgmSound.m_clip.m_audios[0].loop = true;
        mng.effectSound = Sounds(go, SoundMng.SOUNDNAME_EFFECT, 16);
        mng.characterSound = Sounds(go, SoundMng.SOUNDNAME_CHARACTER, 8);
        mng.itemSound = Sounds(go, SoundMng.SOUNDNAME_ITEM, 16);
        mng.gamePlaySound = Sounds(go, SoundMng.SOUNDNAME_GAMEPLAY, (int)SoundMng.GamePlaySound.FinishGoalIn + 1);
        mng.envSound = Sounds(go, SoundMng.SOUNDNAME_ENV, 4);
        mng.rocketSound = Sounds(go, SoundMng.SOUNDNAME_ROCKET, 4);
        return go;
    }

    /// <summary>A sound group: count AudioSources and count clips named "group_i".</summary>
    static MultiSoundsComponent Sounds(GameObject parent, string name, int count)
    {
        GameObject go = Make.Child(parent, name);
        MultiSoundsComponent sounds = go.AddComponent<MultiSoundsComponent>();
        sounds.m_clip = go.AddComponent<AudioControlComponent>();
        sounds.m_clip.m_audios = new AudioControlComponent.AudioClipInfo[count];
        sounds.m_sounds = new AudioSource[count];
        for (int i = 0; i < count; i++)
        {
            sounds.m_clip.m_audios[i] = new AudioControlComponent.AudioClipInfo { clipName = name + "_" + i };
            sounds.m_sounds[i] = Make.Child<AudioSource>(go, "source" + i);
        }
        return sounds;
    }
}
