-- The tests' table and stored function, made anew in both databases before each run.
DROP TABLE IF EXISTS item CASCADE;
CREATE TABLE item (
    id serial PRIMARY KEY,
    name varchar(100) NOT NULL,
    created timestamp NOT NULL,
    parent_id int REFERENCES item (id)
);

CREATE FUNCTION items_named(p_name text) RETURNS SETOF item
    AS 'SELECT * FROM item WHERE name = p_name ORDER BY id' LANGUAGE sql;
