-- The People database: the table that PersonDAL reads and writes.
CREATE TABLE [Person] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FirstName] NVARCHAR(50) NOT NULL,
    [LastName] NVARCHAR(50) NOT NULL,
    [Age] INT NOT NULL
);
