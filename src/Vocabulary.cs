using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using CollectionExtensions;

/// <summary>
/// Script para la actividad de vocabulario
/// </summary>
public class Vocabulary : MonoBehaviour
{
    /// <summary>
    /// Adapter con la info de un vocabulario
    /// </summary>
    public class BaseData
    {
        public string Title;//Titulo de la actividad 
        public string Audio;//Direccion de audio de ejemplo

        public string Description = "";//Descripcion antes de la actividad
        public string Clause = "";//Clausula o frase largar a la cual acompanna
        public string Text = "La palabra a poner es [palabra] y [una mas].";//Texto con las palabras a poner
        public List<string> extra = new List<string>();//Otras opciones para elegir que no van
    }

    /// <summary>
    /// Info de una palabra
    /// </summary>
    public class FieldInfo
    {
        public string Field;//Palabra
        public int Index;//Posicion en el texto
        public Vector3 TopLeft;//Esquinas del texto
        public Vector3 BottomRight;
        public Drop Drop;//Drop field
    }
    /// <summary>
    /// Info de una opcion
    /// </summary>
    public class Option
    {
        public int Id { get; internal set; }
        public VocabularyOption Content;
        public RectTransform Holder;
        public RectTransform Background;
        public Drag Drag;
        public string Text;

        
    }

    //porpiedades
    public int Id { get; internal set; }

    /// <summary>
    /// Info que se adapta con el editor (es un adapter)
    /// </summary>
    public BaseData Data = new BaseData();



    private string pat = @"\[[\w\s\;\.\,\:]+\]";//Patron para encontrar palabras

    //eventos
    public event Action OnClose; 

    //referencias visuales

    public TextMeshProUGUI Text;
    public TextMeshProUGUI Description;
    public TextMeshProUGUI Clause;
    public TextMeshProUGUI Title;

    /// <summary>
    /// Formato de los espacios
    /// </summary>
    const string spriteTextFormat = "|<space={0}px>|";
    private string spriteText;

    private List<FieldInfo> fields = new List<FieldInfo>();//palabras
    private List<Option> options = new List<Option>();//opciones

    private Edu.DragAndDrop dnd;



    private SaveData.VocabularyData save;//guardado


    //Referencias a otros prefabs
    public RectTransform OptionsPanel;
    public RectTransform TextPanel;
    public GameObject OptionPrefab;
    public GameObject DropPrefab;
    public GameObject DraggableHolder;
    public AudioSource _audioSource;
    public GameObject _audioButton;

    [SerializeField] GridLayoutGroup _optionsGrid;
    [SerializeField] RectTransform _content;


    float maxFieldWidth;
    float maxFieldHeight;

    /// <summary>
    /// encuentra todas los campos dentro de un texto
    /// </summary>
    /// <param name="input">el texto</param>
    private void FindFields(string input)
    {
        //Patron de busqueda
        Regex regex = new Regex(pat, RegexOptions.IgnoreCase);
        Match match = regex.Match(input);

        //Elimina todos los campos que hayan quedado guardados
        foreach (FieldInfo f in fields)
        {
            if (f.Drop != null)
                Destroy(f.Drop.gameObject);
        }
        fields.Clear();
        while (match.Success)
        {
            foreach (Group group in match.Groups)
            {
                foreach (Capture capture in @group.Captures)
                {
                    //Agrega el campo  a la lista
                    fields.Add(new FieldInfo { Field = capture.Value.Replace("[", "").Replace("]", "") });
                }
            }
            //Pasa al siguiente
            match = match.NextMatch();
        }
    }

    //Agrega espacios al texto para dejar donde se ubicaran los huecos
    private void AddSpacesToText()
    {
        Regex regex = new Regex(pat, RegexOptions.IgnoreCase);

        spriteText = string.Format(spriteTextFormat, maxFieldWidth - 25);

        string newText = regex.Replace(Data.Text, spriteText);//Cambia todos las claves por espacios

        Text.text = newText;
    }

    //Crea las propiedades visuales de cada opcion
    private void CreateOptions()
    {
        foreach (Option option in options)
        {
            if (option.Drag != null)
                Destroy(option.Drag.gameObject);
            if (option.Content != null)
                Destroy(option.Content.gameObject);
            if(option.Holder != null)
                Destroy(option.Holder.gameObject);
        }
        options.Clear();

        //Agrega las palabras a las haciendo match de ids respectivos
        options.AddRange(fields.ConvertAll(field => new Option { Text = field.Field }));

        //Agrega los datos extra
        Data.extra.ForEach(ex => options.Add(new Option { Text = ex }));

        //Asigna ids a los datos
        for (int i = 0; i < options.Count; i++)
        {
            options[i].Id = i;
        }

        //randomiza las opciones
        options.ShuffleInPlace();
    }

    //Crea los spawners y la info de las opciones 
    private void CreateDraggables()
    {

        foreach(Option option in options)
        {

            //Crea el holder que lo contendra 
            option.Holder = Instantiate(DraggableHolder).GetComponent<RectTransform>();
            option.Holder.transform.SetParent(OptionsPanel, false);


            string text = option.Text;

            GameObject newObject = Instantiate(OptionPrefab);
            VocabularyOption content = newObject.GetComponentInChildren<VocabularyOption>();

            content.SetOption(text);

            //agrega el contenido y lo configura
            newObject.transform.SetParent(option.Holder, false);

            option.Content = content;
            option.Background = newObject.GetComponent<RectTransform>();
            option.Drag = newObject.GetComponent<Drag>();

            //Agrega el drag
            dnd.AddDrag(option.Drag);

            RectTransform tDrag = (RectTransform)newObject.transform;

            tDrag.anchorMax = Vector2.one * 0.5f;
            tDrag.anchorMin = Vector2.one * 0.5f;
            tDrag.anchoredPosition = Vector2.zero;
        }
 
    }

    //Mira para encontrar el tamanno maximo de los spawns de las opciones 
    private void FindMaxDraggableSize()
    {
        foreach (Option option in options)
        {
            RectTransform rect = option.Content.GetComponent<RectTransform>();
            maxFieldWidth = Mathf.Max(LayoutUtility.GetPreferredWidth(rect), maxFieldWidth);
            maxFieldHeight = Mathf.Max(LayoutUtility.GetPreferredHeight(rect), maxFieldHeight);
        }

        _optionsGrid.cellSize = new Vector2(maxFieldWidth, maxFieldHeight);
    }

    //Les aumenta el tamanno a los spawns para encajar el maximo
    void UpdateDraggableHolderSizes()
    {
        foreach (Option option in options)
        {
            LayoutElement layout = option.Holder.GetComponent<LayoutElement>();
            layout.preferredWidth = maxFieldWidth;
            layout.preferredHeight = maxFieldHeight;

            option.Background.sizeDelta = new Vector2(maxFieldWidth, maxFieldHeight);

        }
    }

    void UpdateDropPositions()
    {
        UpdateMarkPositions();

        foreach (FieldInfo info in fields)
        {
            info.Drop.transform.localPosition = (info.TopLeft + info.BottomRight) / 2;
            Vector2 dropSize = new Vector2(maxFieldWidth, maxFieldHeight);
            info.Drop.GetComponent<RectTransform>().sizeDelta = dropSize;
        }
    }

    void CreateDrops()
    {
        foreach(FieldInfo info in fields)
        {
            GameObject newDrop = Instantiate(DropPrefab);
            newDrop.transform.SetParent(TextPanel, false);

            info.Drop = newDrop.GetComponent<Drop>();
            dnd.AddDrop(newDrop.GetComponent<Drop>());
        }


        UpdateDropPositions();
    }

    TMP_CharacterInfo GetInfoByIndex(TMP_TextInfo info, int index)
    {
        foreach(TMP_CharacterInfo cur in info.characterInfo)
        {
            if(cur.index == index)
            {
                return cur;
            }
        }

        return default;
    }

    //checkea que el vocabulario de resultado
    private void Check()
    {
        foreach(FieldInfo field in fields)
        {
            Drag cur = field.Drop.CurrentDrag;
            if (cur != null && cur.GetComponentInChildren<VocabularyOption>(true).Option
                    == field.Field)
            {
                field.Drop.MarkCorrect();
            }
            else
            {
                field.Drop.MarkIncorrect();
            }
                
            
        }
    }

    public int GetCorrects()
    {
        int corrects = 0;

        foreach (FieldInfo field in fields)
        {
            Drag cur = field.Drop.CurrentDrag;
            if (cur != null && cur.GetComponentInChildren<VocabularyOption>(true).Option
                    == field.Field)
            {
                corrects++;
            }
        }

        return corrects;
    }

    public int GetNumFields()
    {
        return fields.Count;
    }

    public void Ok()
    {
        DoSave();
        Check();
    }


    int FindDropForDrag(Drag drag)
    {
        for(int i = 0; i < fields.Count; ++i)
        {
            if (fields[i].Drop.CurrentDrag == drag)
            {
                return i;
            }
        }

        return -1;
    }

    //Guarda el vocabulario
    private void DoSave()
    {
        this.save.drops.Clear();
        foreach (Option option in options)
        {
            this.save.drops.Add(-1);
        }
        foreach (Option option in options)
        {
            print("drag positions saving " + option.Id + " " + FindDropForDrag(option.Drag));
            this.save.drops[option.Id] = FindDropForDrag(option.Drag);
        }


        SaveData.Inst.GetData(GlobalValues.currentUnit.id, CBook.Inst.GetCurrentPage().GetPageID()).setVocabularyData(this.Id, save);
        SaveData.Save();
    }

    public void Close()
    {
        if (OnClose != null)
        {
            OnClose();
        }
    }

    void UpdateMarkPositions()
    {
        int start = 0;

        TMP_TextInfo info = Text.textInfo;

        //Actualiza las posiciones de los superpuestos y de los huecos
        foreach(FieldInfo field in fields)
        {
            int fieldIndex = Text.text.IndexOf(spriteText, start);

            field.Index = fieldIndex;

            start = fieldIndex + spriteText.Length;

            TMP_CharacterInfo start_info = GetInfoByIndex(info, fieldIndex);
            TMP_CharacterInfo end_info = GetInfoByIndex(info, start - 1);

            field.TopLeft = start_info.topLeft;
            field.BottomRight = end_info.bottomRight;
        }
    }

    //Intenta poner la anterior solucion de existir
    public void Reset()
    {
        SaveData.PageData pageData = SaveData.Inst.GetData(GlobalValues.currentUnit.id, CBook.Inst.GetCurrentPage().GetPageID());
        save = pageData.vocabularyDataForId(this.Id);

        if (save != null)
        {
            print("options count " + options.Count);
            foreach (Option option in options)
            {
                int whereShouldBe = save.drops[option.Id];
                Drag drag = option.Drag;

                
                //if the spot is free
                if(whereShouldBe >= 0)
                {
                    print("initializing option " + option.Id + " on drop  " + whereShouldBe);
                    drag.transform.position = fields[whereShouldBe].Drop.transform.position;
                    drag.MoveTo(drag.transform.position);
                    
                }
                //move it to its parent position
                else
                {
                    print("moving to parent position " + drag.transform.parent.position + " " + drag.transform.parent.name);
                    drag.transform.localPosition = Vector3.zero;
                    drag.MoveTo(drag.transform.position);
                }
                
            }
            Check();
        }
        else
        {
            save = new SaveData.VocabularyData { id = Id };
            foreach (Option option in options)
            {
                option.Drag.MoveTo(option.Drag.transform.parent.position);
            }
        }
    }

    //inicia

    private void Start()
    {
        dnd = GetComponent<Edu.DragAndDrop>();
        Create();
    }    

    //crea todo el vocabulario
    public void Create()
    {
        StartCoroutine(CreateRoutine());
    }

    IEnumerator CreateRoutine()
    {

        //organiza el texto
        if (Data.Description == null || Data.Description.Trim() == "")
        {
            Description.gameObject.SetActive(false);
        }
        else
        {
            Description.text = Data.Description;
        }
    
        if (Data.Clause == null || Data.Clause.Trim() == "")
        {
            Clause.gameObject.SetActive(false);
        }
        else
        {
            Clause.text = Data.Clause;
        }
    
        if (Data.Title == null || Data.Title.Trim() == "")
        {
            Title.gameObject.SetActive(false);
        }
        else
        {
            Title.text = Data.Title;
        }

        if (Data.Audio != null && Data.Audio != "")
        {
            StartCoroutine(GlobalValues.GetAudioRoutine(Data.Audio,
                (AudioClip aClip) =>
                {
                    _audioSource.clip = aClip;
                    _audioButton.SetActive(true);
                }));
        }
        else
        {
            _audioButton.SetActive(false);
        }

        FindFields(Data.Text);

        CreateOptions();

        CreateDraggables();

        yield return null;

        FindMaxDraggableSize();

        UpdateDraggableHolderSizes();

        AddSpacesToText();
        yield return null;
        CreateDrops();

        Reset();
    }

    public void PlayAudio()
    {
        if (_audioSource.isPlaying && _audioSource.time < _audioSource.clip.length)
        {
            _audioSource.Stop();
        }
        else
        {
            _audioSource.Play();
        }
    }

    //Actualiza el tamanno visual del content y todo lo que se contiene en el para ajustar el texto 
    public IEnumerator RebuildLayout()
    {
        //hace un forceupdate en cada alternativa
        for(int i = 0; i < _content.childCount; i++){
            RectTransform item = _content.GetChild(i) as RectTransform;
            
            if (item.gameObject.activeSelf)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(item);
            }
            
        }

        yield return null;

        //hace un forceupdate en el canvas
        LayoutRebuilder.ForceRebuildLayoutImmediate(_content);
    }

}
