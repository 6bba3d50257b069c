namespace Wellezo.Dravalin.Services.Storage
{
    public enum StorageError
    {
        Unknown,
        InternalError,
        AlreadyExists,
        DoesNotExist,
        CasMismatch
    }

    // Regular blobs are replaced on save; append blobs grow with each append; private blobs are
    // readable only by their owner.
    public enum BlobType
    {
        Regular,
        Append,
        Private
    }
}
