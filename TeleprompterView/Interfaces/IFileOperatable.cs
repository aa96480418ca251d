/*
 * Save, save-as and new operations, with task-returning save variants, plus deleting a TFile.
 */
using System.Threading.Tasks;

namespace Teleprompter.View.Interfaces
{
    public interface IFileOperatable<TFile> 
    {
        bool Save();

        bool SaveAs(string filePath);

        Task<bool> SaveTaskAsync();

        Task<bool> SaveAsTaskAsync(string filePath);

        void New();

        bool Delete(TFile file); 
    }
}
