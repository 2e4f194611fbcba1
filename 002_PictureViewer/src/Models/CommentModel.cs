/*
 * Question-and-answer entry with an avatar image for each side. It raises no change notifications,
 * so fill it before display.
 */
using System.Windows.Media;

namespace PictureViewer.Models
{
    public class CommentModel
    {
        public string Question { get; set; }
        public string Answer { get; set; }
        public ImageSource QuestionImage { get; set; }
        public ImageSource AnswerImage { get; set; }
    }
}
