/*
 * Lets callers turn an unsuccessful ModelBase response into an ApiException carrying its
 * ErrorText.
 */
using BelsaDex;


namespace QuariTor.Services
{
    public static class ModelBaseExtension
    {
        public static ModelBase ThrowIfFailed(this ModelBase model)
        {
            if (!model.Succeeded) {
                throw new ApiException(model.ErrorText);
            }
            return model;
        }
    }
}
