/*
 * Reuses the amvnews preview conversion unchanged and only gives the task a different description.
 */
namespace AMVComplex2
{
    internal class WeltarenPreviewTask : AmvnewsPreviewTask
    {
        public WeltarenPreviewTask(string file) : base(file)
        {
        }

        public override string Description
        {
            get { return "weltaren.ru превью версия"; }
        }
    }
}
