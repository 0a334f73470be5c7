using UnityEngine;

// Scriptable object que guarda la información del juego de preguntas
[CreateAssetMenu(fileName = "TriviaData", menuName = "Data/Trivia data")]
public class CTriviaData : ScriptableObject
{
    // Lista de categorías
    public Category[] categories;

    // Estructura de pregunta
    [System.Serializable]
    public class Question {
        // Pregunta
        public string question;

        // Opciones disponibles
        public string[] options;

        public bool used;
    }

    // Estructura de categoría
    [System.Serializable]
    public class Category {
        // Nombre de la categoría
        public string name;

        // Color de la categoría
        public Color color;

        // Fondo en la interfaz
        public Sprite questionSprite;

        // Marca de agua en el interfaz
        public Sprite watermarkSprite;

        // Lista de preguntas
        public Question[] questions;
    }
}
